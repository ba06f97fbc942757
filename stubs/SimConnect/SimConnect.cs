// Stands in for the simulator: a plain replacement for its managed SimConnect library, which ships
// only with the simulator on Windows. Its "simulator" is the text file named by the environment
// variable SIMCONNECT_STANDIN_FILE, one "SIMVAR NAME=value" a line, read again on every
// ReceiveMessage, so editing the file moves the aircraft. Only the members the program calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.FlightSimulator.SimConnect
{
    public class SimConnect : IDisposable
    {
        public const uint SIMCONNECT_OBJECT_ID_USER = 0;

        public delegate void RecvOpenEventHandler(SimConnect sender, SIMCONNECT_RECV_OPEN data);
        public delegate void RecvQuitEventHandler(SimConnect sender, SIMCONNECT_RECV data);
        public delegate void RecvSimobjectDataEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data);

        public event RecvOpenEventHandler OnRecvOpen;
        public event RecvQuitEventHandler OnRecvQuit;
        public event RecvSimobjectDataEventHandler OnRecvSimobjectData;

        private readonly string _file;
        private readonly Dictionary<Enum, List<string>> _datumNames = new Dictionary<Enum, List<string>>();
        private readonly Dictionary<Enum, Type> _structs = new Dictionary<Enum, Type>();
        private readonly List<(Enum RequestID, Enum DefineID)> _requests = new List<(Enum, Enum)>();
        private bool _opened;

        public SimConnect(string szName, IntPtr hWnd, uint UserEventWin32, WaitHandle hEventHandle, uint ConfigIndex)
        {
            _file = Environment.GetEnvironmentVariable("SIMCONNECT_STANDIN_FILE");
            if (string.IsNullOrEmpty(_file) || !File.Exists(_file))
                throw new COMException("The simulator is not running.", unchecked((int)0x80004005));
        }

        /// <summary>
        /// Units, data type, epsilon and DatumID are ignored here, and only the name and its order
        /// count. The real library converts each datum to the given units and type.
        /// </summary>
        public void AddToDataDefinition(Enum DefineID, string DatumName, string UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
        {
            if (!_datumNames.TryGetValue(DefineID, out var names))
                _datumNames[DefineID] = names = new List<string>();
            names.Add(DatumName);
        }

        public void RegisterDataDefineStruct<T>(Enum dwID)
        {
            _structs[dwID] = typeof(T);
        }

        public void RequestDataOnSimObject(Enum RequestID, Enum DefineID, uint ObjectID, SIMCONNECT_PERIOD Period, SIMCONNECT_DATA_REQUEST_FLAG Flags, uint origin, uint interval, uint limit)
        {
            // Period, flags, origin, interval and limit are ignored, so every ReceiveMessage call
            // delivers data for every request. The real library sends SIMCONNECT_PERIOD.SECOND
            // data once a second.
            _requests.Add((RequestID, DefineID));
        }

        public void ReceiveMessage()
        {
            if (!_opened)
            {
                _opened = true;
                OnRecvOpen?.Invoke(this, new SIMCONNECT_RECV_OPEN());
            }

            if (!File.Exists(_file))
            {
                OnRecvQuit?.Invoke(this, new SIMCONNECT_RECV());
                return;
            }

            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in File.ReadAllLines(_file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }

            foreach (var (requestId, defineId) in _requests)
            {
                var data = new SIMCONNECT_RECV_SIMOBJECT_DATA
                {
                    dwRequestID = Convert.ToUInt32(requestId),
                    dwData = new[] { Fill(_structs[defineId], _datumNames[defineId], values) }
                };
                OnRecvSimobjectData?.Invoke(this, data);
            }
        }

        /// <summary>
        /// Fills the struct's fields in declaration order with the values of the datums in the order
        /// they were added; a datum the file lacks leaves its field at its default.
        /// </summary>
        private static object Fill(Type structType, List<string> datumNames, Dictionary<string, string> values)
        {
            object result = Activator.CreateInstance(structType);
            var fields = structType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .OrderBy(f => f.MetadataToken).ToList();
            for (int i = 0; i < fields.Count && i < datumNames.Count; i++)
            {
                if (!values.TryGetValue(datumNames[i], out var text))
                    continue;
                var field = fields[i];
                field.SetValue(result, field.FieldType == typeof(string)
                    ? text
                    : Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), field.FieldType, CultureInfo.InvariantCulture));
            }
            return result;
        }

        /// <summary>
        /// Empty in this stub, unlike the real library, whose Dispose closes the connection to the
        /// simulator.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public enum SIMCONNECT_DATATYPE
    {
        FLOAT64,
        STRING256
    }

    public enum SIMCONNECT_PERIOD
    {
        SECOND
    }

    public enum SIMCONNECT_DATA_REQUEST_FLAG
    {
        DEFAULT
    }

    public class SIMCONNECT_RECV
    {
    }

    public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV
    {
    }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public object[] dwData;
    }
}
