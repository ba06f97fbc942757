// Stand-in for Windows' WMI (System.Management), which Mono does not implement. Every query finds
// no instances, as on a machine without WMI. Only the members LicenseService calls are here.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObjectCollection Get() => new ManagementObjectCollection();

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        public IEnumerator GetEnumerator() => new List<ManagementObject>().GetEnumerator();
    }

    public class ManagementObject
    {
        // No query finds an instance, so no ManagementObject is ever made here.
        public object? this[string propertyName] => null;
    }
}
