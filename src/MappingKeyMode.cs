/// <summary>
/// Four key options, implicitly numbered 0 to 3 in declaration order.
/// </summary>
public enum MappingKeyMode
{
  Title, Model, Type, Registration
}
