/*
 * General helpers built on reflection and string handling: editing slash-split URLs, converting
 * values between runtime types, and copying data from DataRows or other objects into same-named
 * public properties and fields. SimpleChangeType is the shared converter. SimpleSetPropertyValue
 * and SimpleSetFieldValue wrap it with a type check, and DataRowToObject and TryCopyObjectToObject
 * drive those setters member by member. NormalizeStrings walks an object graph through list-valued
 * members and rewrites its strings in place. ConvertType, ObjectsValuesEqual and IsGeneric share
 * one substring-based dispatch on the type's name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Reflection;

namespace Galnevio.WinFormsHelper.Classes
{
    public class ToolClass
    {
        /// <summary>
        /// Gives the RTF \par control word followed by a newline, which ends a paragraph in RTF
        /// text.
        /// </summary>
        public static string RTF_NewLine()
        {
            return "\\par\n";
        }

        /// <summary>
        /// Walks from the item's class up to object, so any base class, object included, gives
        /// true. Interfaces are not checked.
        /// </summary>
        public static bool IsClassInheritedFrom(object classItem, Type baseType)
        {
            bool bIs = false;
            // classItem must not be null, because GetType is called on it directly.
            Type classType = classItem.GetType();
            for (; classType != null; classType = classType.BaseType)
            {
                if (classType == baseType)
                {
                    bIs = true;
                    break;
                }
            }
            return bIs;
        }

        /// <summary>
        /// Same walk as IsClassInheritedFrom, starting at destType itself, so destType == baseType
        /// is true.
        /// </summary>
        public static bool IsTypeInheritedFrom(Type destType, Type baseType)
        {
            bool bIs = false;
            Type classType = destType;
            for (; classType != null; classType = classType.BaseType)
            {
                if (classType == baseType)
                {
                    bIs = true;
                    break;
                }
            }
            return bIs;
        }

        public static string GetHTTPServer(string sHttpPath)
        {
            try
            {
                string[] strArr = sHttpPath.Replace('\\', '/').Split('/');
                return strArr[2];
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Index 3 is the first path segment after the host, "app" in the example above. A path
        /// with nothing after the host gives an empty string.
        /// </summary>
        public static string GetHTTPAppName(string sHttpPath)
        {
            try
            {
                string[] strArr = sHttpPath.Replace('\\', '/').Split('/');
                return strArr[3];
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string ReplaceHTTPServer(string sHttpPath, string sServer)
        {
            return ReplaceHTTPServer(sHttpPath, sServer, false);
        }

        public static string ReplaceHTTPServer(string sHttpPath, string sServer, bool KeepPort)
        {
            try
            {
                string[] strArr = sHttpPath.Replace('\\', '/').Split('/');
                if (KeepPort)
                {
                    string[] vSp = strArr[2].Split(':');
                    vSp[0] = sServer;
                    strArr[2] = string.Join(":", vSp);
                }
                else strArr[2] = sServer;
                string s = string.Join("/", strArr);
                return s;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string ReplaceHTTPAppname(string sHttpPath, string sAppName)
        {
            try
            {
                string[] strArr = sHttpPath.Replace('\\', '/').Split('/');
                strArr[3] = sAppName;
                string s = string.Join("/", strArr);
                return s;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Tries the rules in a fixed order and returns at the first one that applies; later rules
        /// rely on earlier ones having excluded null and an exact type match. When nothing applies
        /// and value is not IConvertible, value comes back unchanged, so callers must check the
        /// result's type themselves.
        /// </summary>
        public static object SimpleChangeType(object value, Type type)
        {
            // For a Nullable<T> target this boxes to null. For any other generic class it builds
            // an empty instance, which needs a parameterless constructor.
            if (value == null && type.IsGenericType)
            {
                return Activator.CreateInstance(type);
            }

            if (value == null)
            {
                return null;
            }

            if (type == value.GetType())
            {
                return value;
            }

            // Strings go to Enum.Parse as member names or numeric text, and an unknown name
            // throws. Other values go to Enum.ToObject, which needs an integral value.
            if (type.IsEnum)
            {
                if (value is string)
                {
                    return Enum.Parse(type, value as string);
                }
                return Enum.ToObject(type, value);
            }

            // Converts to the first type argument, then calls the constructor that takes one
            // argument. For Nullable<int> and "5" this builds 5, and the boxed result is a plain
            // Int32, which is why the setters also accept a match on the type argument. A generic
            // type without a one-argument constructor throws here.
            if (!type.IsInterface && type.IsGenericType)
            {
                Type innerType = type.GetGenericArguments()[0];
                object innerValue = SimpleChangeType(value, innerType);
                return Activator.CreateInstance(type, new object[] { innerValue });
            }

            if (value is string && type == typeof(Guid))
            {
                return new Guid(value as string);
            }

            if (value is string && type == typeof(Version))
            {
                return new Version(value as string);
            }

            // Convert.ChangeType uses the current culture and throws when the value cannot become
            // the target type, for example "abc" to Int32.
            if (value is IConvertible)
            {
                return Convert.ChangeType(value, type);
            }
            return value;
        }

        /// <summary>
        /// null and DBNull both set null. Otherwise the value is set only if the converted value's
        /// type matches the property type, or, for generic properties, either it or its first type
        /// argument. A mismatch is silently skipped.
        /// </summary>
        private static void SimpleSetPropertyValue(object changeObject, PropertyInfo pi, object value)
        {
            if (value == null)
            {
                pi.SetValue(changeObject, null, null);
                return;
            }

            if (value.GetType() == typeof(DBNull))
            {
                pi.SetValue(changeObject, null, null);
                return;
            }

            if (pi.PropertyType.IsGenericType)
            {
                // Comparing against the first type argument lets a Nullable<T> property accept the
                // boxed T that SimpleChangeType produces. ob is never null here: null and DBNull
                // have already returned, and SimpleChangeType returns null only for null input.
                object ob = SimpleChangeType(value, pi.PropertyType);
                Type tt = pi.PropertyType.GetGenericArguments()[0];
                if (tt.FullName == ob.GetType().FullName || pi.PropertyType.FullName == ob.GetType().FullName)
                {
                    pi.SetValue(changeObject, ob, null);
                    return;
                }
            }
            else
            {
                object ob = SimpleChangeType(value, pi.PropertyType);
                // The runtime type name must match exactly. A value that SimpleChangeType returns
                // unchanged with a different type, such as a derived instance offered to a
                // base-class property, is left unassigned with no error.
                if (pi.PropertyType.FullName == ob.GetType().FullName)
                {
                    pi.SetValue(changeObject, ob, null);
                    return;
                }
            }
        }

        /// <summary>
        /// Field counterpart of SimpleSetPropertyValue, with the same rules. null and DBNull store
        /// null. A converted value is stored only when its type name matches the field type or, for
        /// generic fields, its first type argument; a mismatch is skipped silently.
        /// </summary>
        private static void SimpleSetFieldValue(object changeObject, FieldInfo fi, object value)
        {
            if (value == null)
            {
                fi.SetValue(changeObject, null);
                return;
            }

            if (value.GetType() == typeof(DBNull))
            {
                fi.SetValue(changeObject, null);
                return;
            }

            if (fi.FieldType.IsGenericType)
            {
                object ob = SimpleChangeType(value, fi.FieldType);
                Type tt = fi.FieldType.GetGenericArguments()[0];
                if (tt.FullName == ob.GetType().FullName || fi.FieldType.FullName == ob.GetType().FullName)
                {
                    fi.SetValue(changeObject, ob);
                    return;
                }
            }
            else
            {
                object ob = SimpleChangeType(value, fi.FieldType);
                if (fi.FieldType.FullName == ob.GetType().FullName)
                {
                    fi.SetValue(changeObject, ob);
                    return;
                }

            }


        }

        /// <summary>
        /// Matches column names to public property and field names, properties first, and passes
        /// each cell through the setters above; a column with no matching member is ignored. An
        /// exception on one member is shown in a message box titled with that member, and the
        /// remaining members are still processed. ob is changed in place and also returned, and a
        /// null ob throws before any member is read.
        /// </summary>
        public static object DataRowToObject(DataRow dr, object ob)   //store data row on an object by field/properties with he same name
        {
            PropertyInfo[] pInfo = ob.GetType().GetProperties();
            foreach (PropertyInfo p in pInfo)
            {
                try
                {
                    if (dr.Table.Columns.IndexOf(p.Name) >= 0)
                    {
                        object propValue = dr[p.Name];
                        SimpleSetPropertyValue(ob, p, propValue);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, "DataRowToObject (properties) " + p.ToString());
                }
            }
            FieldInfo[] fInfo = ob.GetType().GetFields();

            foreach (FieldInfo f in fInfo)
            {
                try
                {
                    if (dr.Table.Columns.IndexOf(f.Name) >= 0)
                    {
                        object propValue = dr[f.Name];
                        SimpleSetFieldValue(ob, f, propValue);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, "DataRowToObject (fields) " + f.ToString());
                }
            }

            return ob;
        }

        /// <summary>
        /// Copies by exact member name from any public property or field of from into the writable
        /// properties and all public fields of to. It uses the same conversion and type check as
        /// DataRowToObject, and each source kind is tried in turn for every target member. Every
        /// exception, such as a throwing getter or an ambiguous name, is swallowed and that member
        /// is skipped.
        /// </summary>
        public static void TryCopyObjectToObject(object from, object to)
        {
            if (from == null || to == null)
            {
                return;
            }

            foreach (PropertyInfo piTo in to.GetType().GetProperties())
            {
                if (!piTo.CanWrite)
                {
                    continue;
                }

                try
                {
                    PropertyInfo piFrom = from.GetType().GetProperty(piTo.Name);
                    if (piFrom != null)
                    {
                        SimpleSetPropertyValue(to, piTo, piFrom.GetValue(from, null));
                    }
                           
                }
                catch
                {
                }

                try
                {
                    FieldInfo fiFrom = from.GetType().GetField(piTo.Name);
                    if (fiFrom != null)
                    {
                        SimpleSetPropertyValue(to, piTo, fiFrom.GetValue(from));
                    }

                }
                catch
                {
                }
            }

            foreach (FieldInfo fiTo in to.GetType().GetFields())
            {
                try
                {
                    PropertyInfo piFrom = from.GetType().GetProperty(fiTo.Name);
                    if (piFrom != null)
                        SimpleSetFieldValue(to, fiTo, piFrom.GetValue(from, null));
                }
                catch
                {
                }

                try
                {
                    FieldInfo fiFrom = from.GetType().GetField(fiTo.Name);
                    if (fiFrom != null)
                        SimpleSetFieldValue(to, fiTo, fiFrom.GetValue(from));
                }
                catch
                {
                }
            }

        }

        /// <summary>
        /// Any object is turned into text first, so null becomes an empty string and gives false.
        /// NumberStyles.Any with invariant formatting accepts thousands separators, parentheses,
        /// exponents and surrounding spaces: "1,234.5", "(12)" and " 1e3 " all give true, while
        /// "12abc" gives false.
        /// </summary>
        public static bool IsNumeric(object Expression)
        {
            // Variable to collect the Return value of the TryParse method.
            bool isNum;

            // Define variable to collect out parameter of the TryParse method. If the conversion fails, the out parameter is zero.
            double retNum;

            // The TryParse method converts a string in a specified style and culture-specific format to its double-precision floating point number equivalent.
            // The TryParse method does not generate an exception if the conversion fails. If the conversion passes, True is returned. If it does not, False is returned.
            isNum = Double.TryParse(Convert.ToString(Expression), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out retNum);
            return isNum;
        } // IsNumeric Function

        /// <summary>
        /// Rewrites every "\n" to "\r\n" in the object's writable public string properties and
        /// public string fields, then recurses into each property or field that holds an IList.
        /// Text that already has "\r\n" gains another "\r", so a second call changes it again.
        /// Strings held directly in a list are visited but stay unchanged, because only the members
        /// of each item are rewritten. A string write that fails is ignored.
        /// </summary>
        public static void NormalizeStrings(object obj)
        {
            if (obj == null)
            {
                return;
            }

            foreach (PropertyInfo pi in obj.GetType().GetProperties())
            {
                if (pi.CanWrite && pi.PropertyType == typeof(string))
                {
                    try
                    {
                        string str = pi.GetValue(obj, null) as string;
                        if (str != null)
                        {
                            pi.SetValue(obj, str.Replace("\n", "\r\n"), null);
                        }
                    }
                    catch
                    {
                    }
                }
                // This read is outside the try, so a getter that throws here ends the whole call;
                // an indexer, such as a string's Chars, is not read.
                IList ls = pi.GetIndexParameters().Length == 0 ? pi.GetValue(obj, null) as IList : null;
                if (ls != null)
                {
                    foreach (object item in ls)
                    {
                        NormalizeStrings(item);
                    }
                }
            }

            foreach (FieldInfo fi in obj.GetType().GetFields())
            {
                if (fi.FieldType == typeof(string))
                {
                    try
                    {
                        string str = fi.GetValue(obj) as string;
                        if (str != null)
                        {
                            fi.SetValue(obj, str.Replace("\n", "\r\n"));
                        }
                    }
                    catch
                    {
                    }
                }
                // Fields have no index parameters, so every field is read here to look for a list.
                IList ls = fi.GetValue(obj) as IList;
                if (ls != null)
                {
                    foreach (object item in ls)
                    {
                        NormalizeStrings(item);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the overload above, with an arbitrary replacement. A null or empty oldVal
        /// makes string.Replace throw inside each try, so no string changes. A null newVal removes
        /// every oldVal.
        /// </summary>
        public static void NormalizeStrings(object obj, string oldVal, string newVal)
        {
            if (obj == null)
            {
                return;
            }

            foreach (PropertyInfo pi in obj.GetType().GetProperties())
            {
                if (pi.CanWrite && pi.PropertyType == typeof(string))
                {
                    try
                    {
                        string str = pi.GetValue(obj, null) as string;
                        if (str != null)
                        {
                            pi.SetValue(obj, str.Replace(oldVal, newVal), null);
                        }
                    }
                    catch { }
                }
                IList ls = pi.GetIndexParameters().Length == 0 ? pi.GetValue(obj, null) as IList : null;
                if (ls != null)
                {
                    foreach (object item in ls)
                    {
                        NormalizeStrings(item, oldVal, newVal);
                    }
                }
            }

            foreach (FieldInfo fi in obj.GetType().GetFields())
            {
                if (fi.FieldType == typeof(string))
                {
                    try
                    {
                        string str = fi.GetValue(obj) as string;
                        if (str != null)
                        {
                            fi.SetValue(obj, str.Replace(oldVal, newVal));
                        }
                    }
                    catch { }
                }
                IList ls = fi.GetValue(obj) as IList;
                if (ls != null)
                {
                    foreach (object item in ls)
                    {
                        NormalizeStrings(item, oldVal, newVal);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the conversion by a substring match on the type's name, testing in the listed
        /// order, and the first hit wins. So typeof(int?), named "System.Nullable`1[System.Int32]",
        /// converts with ToInt32, typeof(byte[]) goes to ToByte, and DateTimeOffset goes to
        /// ToDateTime. A null source gives the type's default through Convert, such as 0 or an
        /// empty string. A type that matches none of the names throws.
        /// </summary>
        public static object ConvertType(Type objDest, object objSource)
        {
            if (objDest.ToString().Contains("System.Boolean"))
            {
                return Convert.ToBoolean(objSource);
            }
            else if (objDest.ToString().Contains("System.Byte"))
            {
                return Convert.ToByte(objSource);
            }
            else if (objDest.ToString().Contains("System.Char"))
            {
                return Convert.ToChar(objSource);
            }
            else if (objDest.ToString().Contains("System.DateTime"))
            {
                return Convert.ToDateTime(objSource);
            }
            else if (objDest.ToString().Contains("System.Decimal"))
            {
                return Convert.ToDecimal(objSource);
            }
            else if (objDest.ToString().Contains("System.Double"))
            {
                return Convert.ToDouble(objSource);
            }
            else if (objDest.ToString().Contains("System.Int16"))
            {
                return Convert.ToInt16(objSource);
            }
            else if (objDest.ToString().Contains("System.Int32"))
            {
                return Convert.ToInt32(objSource);
            }
            else if (objDest.ToString().Contains("System.Int64"))
            {
                return Convert.ToInt64(objSource);
            }
            else if (objDest.ToString().Contains("System.SByte"))
            {
                return Convert.ToSByte(objSource);
            }
            else if (objDest.ToString().Contains("System.Single"))
            {
                return Convert.ToSingle(objSource);
            }
            else if (objDest.ToString().Contains("System.String"))
            {
                return Convert.ToString(objSource);
            }
            else if (objDest.ToString().Contains("System.UInt16"))
            {
                return Convert.ToUInt16(objSource);
            }
            else if (objDest.ToString().Contains("System.UInt32"))
            {
                return Convert.ToUInt32(objSource);
            }
            else if (objDest.ToString().Contains("System.UInt64"))
            {
                return Convert.ToUInt64(objSource);
            }
            throw new Exception("Cannot find apropriate conversion");
        }

        /// <summary>
        /// Converts both values with the same name-based choice as ConvertType and compares the
        /// results. So 5 and "5" are equal for Int32, as are null and 0. Text is converted using
        /// the current culture.
        /// </summary>
        public static bool ObjectsValuesEqual(Type type, object obj1, object obj2)
        {

            if (type.ToString().Contains("System.Boolean"))
            {
                return Convert.ToBoolean(obj1) == Convert.ToBoolean(obj2);
            }
            else if (type.ToString().Contains("System.Byte"))
            {
                return Convert.ToByte(obj1) == Convert.ToByte(obj2);
            }
            else if (type.ToString().Contains("System.Char"))
            {
                return Convert.ToChar(obj1) == Convert.ToChar(obj2);
            }
            else if (type.ToString().Contains("System.DateTime"))
            {
                return Convert.ToDateTime(obj1) == Convert.ToDateTime(obj2);
            }
            else if (type.ToString().Contains("System.Decimal"))
            {
                return Convert.ToDecimal(obj1) == Convert.ToDecimal(obj2);
            }
            else if (type.ToString().Contains("System.Double"))
            {
                return Convert.ToDouble(obj1) == Convert.ToDouble(obj2);
            }
            else if (type.ToString().Contains("System.Int16"))
            {
                return Convert.ToInt16(obj1) == Convert.ToInt16(obj2);
            }
            else if (type.ToString().Contains("System.Int32"))
            {
                return Convert.ToInt32(obj1) == Convert.ToInt32(obj2);
            }
            else if (type.ToString().Contains("System.Int64"))
            {
                return Convert.ToInt64(obj1) == Convert.ToInt64(obj2);
            }
            else if (type.ToString().Contains("System.SByte"))
            {
                return Convert.ToSByte(obj1) == Convert.ToSByte(obj2);
            }
            else if (type.ToString().Contains("System.Single"))
            {
                return Convert.ToSingle(obj1) == Convert.ToSingle(obj2);
            }
            else if (type.ToString().Contains("System.String"))
            {
                return Convert.ToString(obj1) == Convert.ToString(obj2);
            }
            else if (type.ToString().Contains("System.UInt16"))
            {
                return Convert.ToUInt16(obj1) == Convert.ToUInt16(obj2);
            }
            else if (type.ToString().Contains("System.UInt32"))
            {
                return Convert.ToUInt32(obj1) == Convert.ToUInt32(obj2);
            }
            else if (type.ToString().Contains("System.UInt64"))
            {
                return Convert.ToUInt64(obj1) == Convert.ToUInt64(obj2);
            }
            throw new Exception("Cannot find apropriate conversion.");
        }

        /// <summary>
        /// Returns true for exactly the types that ConvertType and ObjectsValuesEqual handle
        /// without throwing, because it tests the same name fragments. For example, typeof(int?)
        /// gives true and typeof(Guid) gives false.
        /// </summary>
        public static bool IsGeneric(Type type, object obj1, object obj2)
        {
            if (type.ToString().Contains("System.Boolean"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.Byte"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.Char"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.DateTime"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.Decimal"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.Double"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.Int16"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.Int32"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.Int64"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.SByte"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.Single"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.String"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.UInt16"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.UInt32"))
            {
                return true;
            }
            else if (type.ToString().Contains("System.UInt64"))
            {
                return true;
            }
            return false;
        }
    }
}
