/*
 * A tree of key/value bags: each node keeps its values in Data and its children in Sub, and
 * GetNext appends a new child and returns it for filling. NSerialize is an attribute whose
 * WriteData flag defaults to true.
 */
using System;
using System.Collections.Generic;
namespace Nucleus
{
    public class SerializationData
    {
        public Dictionary<string, object> Data
        {
            get;
            protected set;
        }
        public List<SerializationData> Sub
        {
            get;
            protected set;
        }
        public SerializationData()
        {
            Data = new Dictionary<string, object>();
            Sub = new List<SerializationData>();
        }
        public SerializationData GetNext()
        {
            var next = new SerializationData();
            Sub.Add(next);
            return next;
        }
        /// <summary>
        /// Dictionary.Add throws on a key already present, so each key can be added only once per
        /// node.
        /// </summary>
        public void AddData(string key, object data)
        {
            Data.Add(key, data);
        }
    }
    public class NSerialize : Attribute
    {
        public bool WriteData { get; protected set; }

        public NSerialize()
        {
            WriteData = true;
        }

        public NSerialize(bool writeData)
        {
            WriteData = writeData;
        }
    }
}
