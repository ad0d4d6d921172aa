/*
 * Describes one networked device: its model, server version, serial, IP address and an optional
 * service, with this library's assembly version as apiversion. The nested Model and Service types
 * describe device models and services, and four models are predefined as static fields. Two
 * Equipment objects are equal when their serials match ignoring case; model, address and service
 * play no part.
 */
using System;
using System.Net;

namespace Gallavia.Common
{
    internal class Equipment : IEquipment
    {
        #region definitions

        /// <summary>
        /// Set only in the constructors; service stays null when the four-argument constructor is
        /// used.
        /// </summary>
        private readonly IModel _model;
        private readonly IService _service;
        private readonly string _serverversion;
        private readonly string _serial;
        private readonly IPAddress _ipaddress;

        // this is a Model (not Equipment)
        public class Model : IModel
        {
            // returns the belican symbol, e.g., "vf1"
            private ISymbol _symbol;
            public ISymbol symbol { get { return _symbol; } }

            // returns the full label string, e.g., "Verifit"
            private String _name;
            public String label { get { return _name; } }

            // sees if the object is equal to the parameterized model
            public bool isEqual(IModel model)
            {
                // Compares symbols only, so labels are ignored; a null model throws
                // NullReferenceException.
                return model.symbol.isEqual(symbol);
            }

            public override String ToString()
            {
                // Returns the symbol's name rather than the label.
                return _symbol.name;
            }

            internal Model(ISymbol symbol, String name)
            {
                _symbol = symbol;
                _name = name;
            }
        }

        // these are Models (not constructed instances of Equipment)
        public static readonly Equipment.Model VF1 = new Equipment.Model(new Symbol("vf1"), "Verifit");
        public static readonly Equipment.Model VF2 = new Equipment.Model(new Symbol("vf2"), "Verifit2");
        public static readonly Equipment.Model AXIOM = new Equipment.Model(new Symbol("axiom"), "Axiom");
        public static readonly Equipment.Model RM500SL = new Equipment.Model(new Symbol("rm500sl"), "RM500SL");

        /// <summary>
        /// Describes a network service on the device by symbol, name and port, with availability
        /// and enabled flags.
        /// </summary>
        public class Service : IService
        {
            private string _symbol;
            private string _name;
            private int _port;
            private bool _avail;
            private bool _enabled;

            public string symbol { get => _symbol; }
            public string name { get => _name; }
            public int port { get => _port; }
            public bool enabled { get => _enabled; }

            public override String ToString()
            {
                return name;
            }

            internal Service(String symbol, String name, int port, bool avail, bool enabled)
            {
                _symbol = symbol;
                _name = name;
                _port = port;
                _avail = avail;
                _enabled = enabled;
            }

            /// <summary>
            /// Leaves the availability and enabled flags at false.
            /// </summary>
            internal Service(String symbol, String name, int port)
            {
                _symbol = symbol;
                _name = name;
                _port = port;
            }
        }

        #endregion

        #region library functions

        public IModel model { get { return _model; } }

        public String serverversion { get { return _serverversion; } }

        public String serial { get { return _serial; } }

        public IPAddress ipaddress { get { return _ipaddress; } }

        public IService service { get { return _service; } }

        public String apiversion
        {
            // Version of the assembly holding this code, not anything reported by the device;
            // serverversion holds that.
            get{ return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();}
        }

        #region constructors

        /// <summary>
        /// Leaves service null.
        /// </summary>
        public Equipment(IModel model, string serverVersion, string serial, IPAddress ipaddress)
        {
            _model = model;
            _serverversion = serverVersion;
            _serial = serial;
            _ipaddress = ipaddress;
        }

        public Equipment(IModel model, String serverVersion, String serial, IPAddress ipaddress, IService service)
        {
            _model = model;
            _serverversion = serverVersion;
            _serial = serial;
            _ipaddress = ipaddress;
            _service = service;
        }

#endregion

#endregion

#region comparison functions

        public override bool Equals(Object obj)
        {
            if(obj == null)
            {
                return false;
            }

            Equipment equipments = obj as Equipment;

            if(equipments == null)
            {
                return false;
            }

            // Objects of any other IEquipment type are rejected above even when the serials match,
            // while the typed overload below accepts any implementation.
            return Equals((IEquipment)(Equipment)obj);
        }

        public bool Equals(IEquipment equipment)
        {
            if(equipment == null)
            {
                return false;
            }

            // Serials are matched ignoring case; a null serial on either side throws
            // NullReferenceException.
            return (_serial.ToLower().Equals(equipment.serial.ToLower()));
        }

        public override int GetHashCode()
        {
            // Hashes the lower-cased serial so objects that are equal get equal hash codes, e.g.
            // "AB12" and "ab12".
            return _serial.ToLower().GetHashCode();
        }

#endregion
    }
}
