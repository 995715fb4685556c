// Stand-in for the framework's business component base (Welririx.Core.Business): copying one
// component's values into another, and telling whether values changed since they were loaded.
namespace Welririx.Core.Business
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public interface IComponent
    {
        Result CopyFrom(object p_Source);
    }

    public interface IComponentCollection : IEnumerable
    {
        int Count { get; }
    }

    /// <summary>Error codes of the framework's handlers.</summary>
    public enum HandlerErrorCodes
    {
        LoadFailure = 1,
        NullArgument = 2,
        NullControl = 3,
    }

    public abstract class Component : IComponent
    {
        private Dictionary<string, string> m_Clean;

        private static IEnumerable<FieldInfo> Fields(Type p_Type)
        {
            for (Type l_Type = p_Type; l_Type != null && l_Type != typeof(Component); l_Type = l_Type.BaseType)
            {
                foreach (FieldInfo l_Field in l_Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return l_Field;
            }
        }

        /// <summary>Takes the values of a component of the same kind; components it holds are copied in turn, lists and collections are copied.</summary>
        public Result CopyFrom(object p_Source)
        {
            if (p_Source == null || !GetType().IsInstanceOfType(p_Source) && !p_Source.GetType().IsInstanceOfType(this))
            {
                return new Result(this, 1, ResultSeverity.Error, "Cannot copy " + (p_Source == null ? "null" : p_Source.GetType().Name) + " into " + GetType().Name);
            }
            CopyFrom(p_Source, new HashSet<object>());
            return Result.Success;
        }

        /// <summary>Copies field by field; a component reached again (a reference back to an owner) keeps its own.</summary>
        private void CopyFrom(object p_Source, HashSet<object> p_Visited)
        {
            if (!p_Visited.Add(this)) return;
            foreach (FieldInfo l_Field in Fields(p_Source.GetType().IsInstanceOfType(this) ? p_Source.GetType() : GetType()))
            {
                object l_Value = l_Field.GetValue(p_Source);
                Component l_Mine = l_Field.GetValue(this) as Component;
                IComponent l_MyCollection = l_Field.GetValue(this) as IComponent;
                if (l_Value is Component && l_Mine != null && l_Mine != l_Value)
                {
                    if (l_Mine.GetType().IsInstanceOfType(l_Value) || l_Value.GetType().IsInstanceOfType(l_Mine)) l_Mine.CopyFrom(l_Value, p_Visited);
                }
                else if (l_Value is IList && l_Value.GetType().IsGenericType) l_Field.SetValue(this, Activator.CreateInstance(l_Value.GetType(), l_Value));
                else if (l_Value is IComponentCollection && l_MyCollection is IComponentCollection && l_MyCollection != l_Value) l_MyCollection.CopyFrom(l_Value);
                else if (!(l_Value is Component) || l_Mine == null) l_Field.SetValue(this, l_Value);
            }
        }

        /// <summary>Marks the current values as the saved ones.</summary>
        public Result SetClean()
        {
            m_Clean = Snapshot();
            return Result.Success;
        }

        /// <summary>Whether values changed since SetClean.</summary>
        public bool IsDirty()
        {
            return m_Clean != null && !Snapshot().OrderBy(p => p.Key).SequenceEqual(m_Clean.OrderBy(p => p.Key));
        }

        private Dictionary<string, string> Snapshot()
        {
            Dictionary<string, string> l_Values = new Dictionary<string, string>();
            foreach (PropertyInfo l_Property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (l_Property.GetIndexParameters().Length > 0) continue;
                object l_Value = l_Property.GetValue(this, null);
                if (l_Value == null || l_Value is string || l_Value.GetType().IsPrimitive || l_Value is DateTime || l_Value is decimal || l_Value is Enum) l_Values[l_Property.Name] = Convert.ToString(l_Value);
                else if (l_Value is Component && l_Value != this)
                {
                    foreach (KeyValuePair<string, string> l_Inner in ((Component)l_Value).Snapshot()) l_Values[l_Property.Name + "." + l_Inner.Key] = l_Inner.Value;
                }
            }
            return l_Values;
        }
    }
}

namespace Welririx.Core.Business
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>A collection of business components.</summary>
    public class ComponentCollection<T> : IComponentCollection, IComponent
    {
        protected readonly List<T> Items = new List<T>();

        public int Count
        {
            get { return Items.Count; }
        }

        public int MaxCollectionRecords { get; set; }

        public T this[int p_Index]
        {
            get { return Items[p_Index]; }
        }

        public Result Add(T p_Item)
        {
            Items.Add(p_Item);
            return Result.Success;
        }

        public Result Remove(T p_Item)
        {
            Items.Remove(p_Item);
            return Result.Success;
        }

        public Result Clear()
        {
            Items.Clear();
            return Result.Success;
        }

        public Result CopyFrom(object p_Source)
        {
            Items.Clear();
            foreach (T l_Item in (IEnumerable)p_Source) Items.Add(l_Item);
            return Result.Success;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
