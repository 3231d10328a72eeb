// Stand-in for Full Inspector's inspector attributes. They only mark fields, properties and
// methods for the editor's inspector; nothing reads them at run time here.
using System;

namespace FullInspector
{
    /// <summary>How the conditions of an InspectorHideIf combine.</summary>
    public enum fiLogicalOperator
    {
        AND,
        OR
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorNameAttribute : Attribute
    {
        public readonly string DisplayName;

        public InspectorNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorHeaderAttribute : Attribute
    {
        public readonly string Header;

        public InspectorHeaderAttribute(string header)
        {
            Header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorMarginAttribute : Attribute
    {
        public readonly int Margin;

        public InspectorMarginAttribute(int margin)
        {
            Margin = margin;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorHideIfAttribute : Attribute
    {
        public readonly fiLogicalOperator Operator;
        public readonly string[] ConditionalMemberNames;

        public InspectorHideIfAttribute(fiLogicalOperator op, params string[] conditionalMemberNames)
        {
            Operator = op;
            ConditionalMemberNames = conditionalMemberNames;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorRangeAttribute : Attribute
    {
        public readonly float Min;
        public readonly float Max;

        public InspectorRangeAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class InspectorCollapsedFoldoutAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InspectorButtonAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorDisabledAttribute : Attribute
    {
    }

    /// <summary>Tells Full Inspector's serializer to skip a member Unity itself may still store.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class NotSerializedAttribute : Attribute
    {
    }
}
