// Stand-in for PropertyTools.DataAnnotations: only the attributes the config classes use. They
// carry their value for a property editor and do nothing else.
using System;

namespace PropertyTools.DataAnnotations
{
    public enum SelectorStyle
    {
        ComboBox,
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CategoryAttribute : Attribute
    {
        public string Category { get; }

        public CategoryAttribute(string category)
        {
            Category = category;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SelectorStyleAttribute : Attribute
    {
        public SelectorStyle SelectorStyle { get; }

        public SelectorStyleAttribute(SelectorStyle selectorStyle)
        {
            SelectorStyle = selectorStyle;
        }
    }
}
