/*
 * Holds debug report rows for XML serialization under a DebugData root, where each row is an item,
 * value and note triple.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WaDebugTool
{
    public class Row
    {
        [XmlElement("Item")]
        public string Item;
        [XmlElement("Value")]
        public string Value;
        [XmlElement("Note")]
        public string Note;

        public Row()
        {
        }

        /// <summary>
        /// Returns the fields in the same order that Add reads them from its arguments.
        /// </summary>
        public object[] toObjects()
        {
            return new object[]{Item,Value,Note};
        }
    }

    [XmlRoot("DebugData")]
    public class DebugData
    {
        [XmlArray("Rows"), XmlArrayItem("Row")]
        public List<Row> Rows;

        public DebugData()
        {
            Rows = new List<Row>();
        }

        /// <summary>
        /// Uses only the first three arguments and ignores any more. A null among those three
        /// throws on ToString. Returns the same array it was given.
        /// </summary>
        public object[] Add(params object[] objs)
        {
            if (objs == null || objs.Length < 3) throw new System.Exception("wrong parameters");
            Row row = new Row();
            row.Item = objs[0].ToString();
            row.Value = objs[1].ToString();
            row.Note = objs[2].ToString();
            Rows.Add(row);
            return objs;
        }
    }
}
