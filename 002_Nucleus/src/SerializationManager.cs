using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Nucleus
{
    /// <summary>
    /// Turns objects into SerializationData trees and back, over their [NSerialize] properties
    /// and fields (public or not; properties need a getter and a setter). Each object node
    /// records the object's concrete type under "#type", so members typed as an interface or a
    /// base class (e.g. List&lt;IQuest&gt;) come back as what they were. Values SerializationUtil
    /// can write become tagged strings under the member's name; other objects and lists
    /// (anything that is an IList, arrays included) become child nodes that name their member
    /// under "#member". A list node carries "#list" and one child per item: "#value" for a value,
    /// "#null" for null, or the item's own object node. A dictionary is written as a list node of
    /// its keys and values in turn, under the dictionary's own type. Null members are left out,
    /// so they keep the value the constructor gives them. NCustomSerialiable objects are told
    /// when their deserialization begins and ends.
    /// </summary>
    public class SerializationManager : IEngineManager
    {
        protected const string TypeKey = "#type";
        protected const string MemberKey = "#member";
        protected const string ListKey = "#list";
        protected const string ValueKey = "#value";
        protected const string NullKey = "#null";

        /// <summary>
        /// One [NSerialize] property or field.
        /// </summary>
        protected class SerializedMember
        {
            public string Name;
            public Type Type;
            public NSerialize Attribute;
            public PropertyInfo Property;
            public FieldInfo Field;

            public object GetValue(object ob)
            {
                return Property != null ? Property.GetValue(ob, null) : Field.GetValue(ob);
            }

            public void SetValue(object ob, object value)
            {
                if (Property != null)
                {
                    Property.SetValue(ob, value, null);
                }
                else
                {
                    Field.SetValue(ob, value);
                }
            }
        }

        /// <summary>
        /// The serialized members of each type met so far.
        /// </summary>
        protected Dictionary<Type, List<SerializedMember>> members = new Dictionary<Type, List<SerializedMember>>();

        /// <summary>
        /// Writes the object, its [NSerialize] members and, in child nodes, the objects and lists
        /// they hold.
        /// </summary>
        public SerializationData AutomaticSerialize(object ob)
        {
            var data = new SerializationData();
            data.AddData(TypeKey, ob.GetType().AssemblyQualifiedName);

            var typeMembers = GetMembers(ob.GetType());
            for (int i = 0; i < typeMembers.Count; i++)
            {
                var member = typeMembers[i];
                var value = member.GetValue(ob);
                if (value == null)
                {
                    continue;
                }

                string converted;
                if (SerializationUtil.ConvertToString(value, member.Attribute, out converted))
                {
                    data.AddData(member.Name, converted);
                }
                else if (member.Attribute.WriteData)
                {
                    var sub = value is IList ? SerializeList((IList)value) : value is IDictionary ? SerializeDictionary((IDictionary)value) : AutomaticSerialize(value);
                    sub.AddData(MemberKey, member.Name);
                    data.Sub.Add(sub);
                }
            }

            return data;
        }

        /// <summary>
        /// Reads what BinarySerializationData wrote and rebuilds one object per top-level node,
        /// in order.
        /// </summary>
        public List<object> DeserializeAutomatic(Stream stream)
        {
            var datas = BinarySerializationData.Read(stream);
            var objects = new List<object>(datas.Count);
            for (int i = 0; i < datas.Count; i++)
            {
                objects.Add(Deserialize(datas[i]));
            }
            return objects;
        }

        protected SerializationData SerializeList(IList list)
        {
            var data = new SerializationData();
            data.AddData(TypeKey, list.GetType().AssemblyQualifiedName);
            data.AddData(ListKey, list.Count.ToString(CultureInfo.InvariantCulture));

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                SerializationData element;
                string converted;
                if (item == null)
                {
                    element = new SerializationData();
                    element.AddData(NullKey, "null");
                }
                else if (SerializationUtil.ConvertToString(item, out converted))
                {
                    element = new SerializationData();
                    element.AddData(ValueKey, converted);
                }
                else
                {
                    element = AutomaticSerialize(item);
                }
                data.Sub.Add(element);
            }

            return data;
        }

        protected SerializationData SerializeDictionary(IDictionary dictionary)
        {
            var pairs = new ArrayList();
            foreach (DictionaryEntry entry in dictionary)
            {
                pairs.Add(entry.Key);
                pairs.Add(entry.Value);
            }
            var data = SerializeList(pairs);
            data.Data[TypeKey] = dictionary.GetType().AssemblyQualifiedName;
            return data;
        }

        protected object Deserialize(SerializationData data)
        {
            var type = ResolveType(data.Data[TypeKey].ToString());
            if (data.Data.ContainsKey(ListKey) && typeof(IDictionary).IsAssignableFrom(type))
            {
                var dictionary = (IDictionary)Activator.CreateInstance(type, true);
                var generic = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
                var types = generic != null ? generic.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                var pairs = DeserializeList(typeof(ArrayList), data);
                for (int i = 0; i + 1 < pairs.Count; i += 2)
                {
                    dictionary.Add(ChangeType(pairs[i], types[0]), ChangeType(pairs[i + 1], types[1]));
                }
                return dictionary;
            }
            if (data.Data.ContainsKey(ListKey))
            {
                return DeserializeList(type, data);
            }

            var ob = Activator.CreateInstance(type, true);
            var custom = ob as NCustomSerialiable;
            if (custom != null)
            {
                custom.BeginDeserialization();
            }

            var typeMembers = GetMembers(type);
            for (int i = 0; i < typeMembers.Count; i++)
            {
                var member = typeMembers[i];
                object raw;
                if (data.Data.TryGetValue(member.Name, out raw))
                {
                    object value;
                    SerializationUtil.ConvertToData(raw.ToString(), member.Attribute, out value);
                    member.SetValue(ob, ChangeType(value, member.Type));
                }
            }

            for (int i = 0; i < data.Sub.Count; i++)
            {
                var sub = data.Sub[i];
                var name = sub.Data[MemberKey].ToString();
                var member = typeMembers.FirstOrDefault(m => m.Name == name);
                if (member != null)
                {
                    member.SetValue(ob, Deserialize(sub));
                }
            }

            if (custom != null)
            {
                custom.EndDeserialization();
            }
            return ob;
        }

        protected IList DeserializeList(Type type, SerializationData data)
        {
            Type elementType;
            IList list;
            if (type.IsArray)
            {
                elementType = type.GetElementType();
                list = Array.CreateInstance(elementType, data.Sub.Count);
            }
            else
            {
                elementType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                list = (IList)Activator.CreateInstance(type, true);
            }

            for (int i = 0; i < data.Sub.Count; i++)
            {
                var element = data.Sub[i];
                object item = null;
                object raw;
                if (element.Data.ContainsKey(NullKey))
                {
                    item = null;
                }
                else if (element.Data.TryGetValue(ValueKey, out raw))
                {
                    SerializationUtil.ConvertToData(raw.ToString(), out item);
                    item = ChangeType(item, elementType);
                }
                else
                {
                    item = Deserialize(element);
                }

                if (type.IsArray)
                {
                    list[i] = item;
                }
                else
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// SerializationUtil gives enums back as int and may give a number of another width than
        /// the member's; this brings the value to the member's type.
        /// </summary>
        protected static object ChangeType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
            {
                return Enum.ToObject(target, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// Finds a type by its assembly-qualified name, matching the assembly by its simple name
        /// so files written by another build of the same assembly still load.
        /// </summary>
        protected static Type ResolveType(string name)
        {
            return Type.GetType(name, assemblyName =>
            {
                var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName.Name);
                return loaded ?? Assembly.Load(assemblyName.Name);
            }, null, true);
        }

        protected List<SerializedMember> GetMembers(Type type)
        {
            lock (members)
            {
                List<SerializedMember> list;
                if (members.TryGetValue(type, out list))
                {
                    return list;
                }

                list = new List<SerializedMember>();
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

                foreach (var property in type.GetProperties(flags))
                {
                    var attribute = (NSerialize)Attribute.GetCustomAttribute(property, typeof(NSerialize), true);
                    if (attribute != null && property.GetIndexParameters().Length == 0 &&
                        property.GetGetMethod(true) != null && property.GetSetMethod(true) != null &&
                        !list.Any(m => m.Name == property.Name))
                    {
                        list.Add(new SerializedMember() { Name = property.Name, Type = property.PropertyType, Attribute = attribute, Property = property });
                    }
                }
                foreach (var field in type.GetFields(flags))
                {
                    var attribute = (NSerialize)Attribute.GetCustomAttribute(field, typeof(NSerialize), true);
                    if (attribute != null && !list.Any(m => m.Name == field.Name))
                    {
                        list.Add(new SerializedMember() { Name = field.Name, Type = field.FieldType, Attribute = attribute, Field = field });
                    }
                }

                members.Add(type, list);
                return list;
            }
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
            lock (members)
            {
                members.Clear();
            }
        }
    }
}
