using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.GenericMotorUI.Models.Settings
{
    /// <summary>
    /// The display units the user has given stages (name and size in mm), kept between sessions.
    /// </summary>
    public class UnitsManager
    {
        public class UnitsItem
        {
            [XmlAttribute]
            public string Name { get; set; }

            [XmlAttribute]
            public decimal MMToRealFactor { get; set; }
        }

        private static UnitsManager _instance;
        private readonly List<UnitsItem> _units = new List<UnitsItem>();

        public static UnitsManager Instance()
        {
            return _instance ?? (_instance = new UnitsManager());
        }

        public IEnumerable<UnitsItem> Units => _units;

        /// <summary>
        /// Records a unit, replacing the factor of one already known by that name.
        /// </summary>
        public void AddUnits(string name, decimal mmToRealFactor)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            _units.RemoveAll(item => item.Name == name);
            _units.Add(new UnitsItem { Name = name, MMToRealFactor = mmToRealFactor });
        }

        /// <summary>
        /// A missing file leaves the collection as it is.
        /// </summary>
        public void LoadCollection(string filename)
        {
            if (!File.Exists(filename))
            {
                return;
            }
            using (var stream = File.OpenRead(filename))
            {
                var units = (List<UnitsItem>)new XmlSerializer(typeof(List<UnitsItem>)).Deserialize(stream);
                units.ForEach(item => AddUnits(item.Name, item.MMToRealFactor));
            }
        }

        public void SaveCollection(string filename)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            using (var stream = File.Create(filename))
            {
                new XmlSerializer(typeof(List<UnitsItem>)).Serialize(stream, _units);
            }
        }
    }
}
