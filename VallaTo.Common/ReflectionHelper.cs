/*
 * Reflection helpers. Every GetNames overload ends in the four-argument version, which lists an
 * enum's member names, can leave out members by integer value, and can insert spaces before
 * capital letters. The other methods list public properties, or scan every loaded assembly for
 * classes assignable to a given interface or base type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VallaTo.Common
{
    public static class ReflectionHelper
    {
        //enum
        public static List<string> GetNames(Type enumType)
        {
            return GetNames(enumType, false);
        }

        public static List<string> GetNames(Type enumType, params int?[] excludeValue)
        {
            return GetNames(enumType, false, excludeValue);
        }

        public static List<string> GetNames(Type enumType, bool separateByCase)
        {
            // Passing null turns off exclusion entirely.
            return GetNames(enumType, separateByCase, null);
        }

        public static List<string> GetNames(Type enumType, bool separateByCase, params int?[] excludeValue)
        {
            if (!enumType.IsEnum)
                throw new InvalidOperationException("Not an enum type");

            List<string> values = new List<string>();

            // use reflection to get the enum values
            FieldInfo[] fields = enumType.GetFields();
            foreach (FieldInfo f in fields)
            {
                if (f.FieldType.IsEnum)
                {
                    string value = f.Name;

                    // exclude ones we do not want
                    if (excludeValue != null)
                    {
                        bool exclude = false;
                        for (int i = 0; i < excludeValue.Length; i++)
                        {
                            // Each name is parsed back to its value and compared with each
                            // non-null exclusion entry; null entries never match.
                            if (excludeValue[i] != null && ((int)Enum.Parse(enumType, value, false) == excludeValue[i]))
                            {
                                exclude = true;
                                break;
                            }
                        }
                        if (exclude)
                            continue;
                    }

                    // seperate the string by Case
                    if (separateByCase)
                    {
                        string newValue = string.Empty;

                        for (int i = 0; i < value.Length; i++)
                        {
                            // A space goes before every capital letter except the first:
                            // "SomeValue" becomes "Some Value" and "HUD" becomes "H U D".
                            if (i > 0 && Char.IsUpper(value, i))
                                newValue += " ";
                            newValue += value[i];
                        }

                        value = newValue;
                    }

                    values.Add(value);
                }
            }
            return values;
        }

        public static PropertyInfo[] GetPublicPropertyInfos(Type fromType)
        {
            return fromType.GetProperties();
        }

        public static IEnumerable<Type> GetInterfaceImplementingClasses(Type interfaceType)
        {
            // The query is deferred, so every enumeration scans the assemblies loaded at that
            // moment. Interfaces themselves fail IsClass, but abstract classes are included.
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(s => s.GetTypes())
                .Where(p => (interfaceType.IsAssignableFrom(p) && p.IsClass));
        }

        public static IEnumerable<Type> GetDerivedTypes(Type baseType)
        {
            // Same scan, but the base type itself is left out.
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(s => s.GetTypes())
                .Where(p => (baseType.IsAssignableFrom(p) && p.IsClass && p != baseType));
        }
    }
}
