// Stand-in for Microsoft.VisualBasic.CompilerServices (the VB runtime helpers that converted VB code calls).
// The work is done by the served NuGet package Microsoft.VisualBasic 10.3.0 (alias vbpkg); these classes hand the called
// members on to it, because the package's public Strings class (AscW/ChrW only) would clash with the Strings the code needs.
extern alias vbpkg;
using System;
using Pkg = vbpkg::Microsoft.VisualBasic.CompilerServices;

namespace Microsoft.VisualBasic.CompilerServices
{
    public sealed class Conversions
    {
        public static string ToString(object value) { return Pkg.Conversions.ToString(value); }
        public static bool ToBoolean(object value) { return Pkg.Conversions.ToBoolean(value); }
        public static short ToShort(object value) { return Pkg.Conversions.ToShort(value); }
        public static int ToInteger(object value) { return Pkg.Conversions.ToInteger(value); }
        public static long ToLong(object value) { return Pkg.Conversions.ToLong(value); }
        public static object ChangeType(object value, Type targetType) { return Pkg.Conversions.ChangeType(value, targetType); }
    }

    public sealed class NewLateBinding
    {
        public static object LateGet(object Instance, Type Type, string MemberName, object[] Arguments, string[] ArgumentNames,
            Type[] TypeArguments, bool[] CopyBack)
        {
            return Pkg.NewLateBinding.LateGet(Instance, Type, MemberName, Arguments, ArgumentNames, TypeArguments, CopyBack);
        }

        public static object LateCall(object Instance, Type Type, string MemberName, object[] Arguments, string[] ArgumentNames,
            Type[] TypeArguments, bool[] CopyBack, bool IgnoreReturn)
        {
            return Pkg.NewLateBinding.LateCall(Instance, Type, MemberName, Arguments, ArgumentNames, TypeArguments, CopyBack, IgnoreReturn);
        }

        public static void LateSet(object Instance, Type Type, string MemberName, object[] Arguments, string[] ArgumentNames,
            Type[] TypeArguments)
        {
            Pkg.NewLateBinding.LateSet(Instance, Type, MemberName, Arguments, ArgumentNames, TypeArguments);
        }

        public static object LateIndexGet(object Instance, object[] Arguments, string[] ArgumentNames)
        {
            return Pkg.NewLateBinding.LateIndexGet(Instance, Arguments, ArgumentNames);
        }

        public static void LateIndexSet(object Instance, object[] Arguments, string[] ArgumentNames)
        {
            Pkg.NewLateBinding.LateIndexSet(Instance, Arguments, ArgumentNames);
        }
    }

    public sealed class Operators
    {
        public static object ConcatenateObject(object Left, object Right) { return Pkg.Operators.ConcatenateObject(Left, Right); }
        public static object SubtractObject(object Left, object Right) { return Pkg.Operators.SubtractObject(Left, Right); }
        public static object NotObject(object Operand) { return Pkg.Operators.NotObject(Operand); }
        public static int CompareString(string Left, string Right, bool TextCompare) { return Pkg.Operators.CompareString(Left, Right, TextCompare); }

        public static bool ConditionalCompareObjectEqual(object Left, object Right, bool TextCompare)
        {
            return Pkg.Operators.ConditionalCompareObjectEqual(Left, Right, TextCompare);
        }

        public static bool ConditionalCompareObjectGreater(object Left, object Right, bool TextCompare)
        {
            return Pkg.Operators.ConditionalCompareObjectGreater(Left, Right, TextCompare);
        }
    }

    public sealed class ProjectData
    {
        public static void SetProjectError(Exception ex) { Pkg.ProjectData.SetProjectError(ex); }
        public static void ClearProjectError() { Pkg.ProjectData.ClearProjectError(); }
    }

    public sealed class ObjectFlowControl
    {
        public sealed class ForLoopControl
        {
            public static bool ForLoopInitObj(object Counter, object Start, object Limit, object StepValue, ref object LoopForResult, ref object CounterResult)
            {
                return Pkg.ObjectFlowControl.ForLoopControl.ForLoopInitObj(Counter, Start, Limit, StepValue, ref LoopForResult, ref CounterResult);
            }

            public static bool ForNextCheckObj(object Counter, object LoopObj, ref object CounterResult)
            {
                return Pkg.ObjectFlowControl.ForLoopControl.ForNextCheckObj(Counter, LoopObj, ref CounterResult);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class StandardModuleAttribute : Attribute { }
}

namespace Microsoft.VisualBasic
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class HideModuleNameAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ComClassAttribute : Attribute
    {
        /// <summary>
        /// The three IDs are discarded in this stub; the library's ComClassAttribute keeps them in
        /// its ClassID, InterfaceID and EventID properties.
        /// </summary>
        public ComClassAttribute(string ClassID, string InterfaceID, string EventId) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class MyGroupCollectionAttribute : Attribute
    {
        /// <summary>
        /// All four arguments are discarded here; the library's attribute exposes them as
        /// MyGroupName, CreateMethod, DisposeMethod and DefaultInstanceAlias.
        /// </summary>
        public MyGroupCollectionAttribute(string typeToCollect, string createInstanceMethodName, string disposeInstanceMethodName, string defaultInstanceAlias) { }
    }
}
