/*
 * Reflection helpers that read and compare the custom attributes on public properties, map
 * properties to configured read and write field names, fetch property values into IXmlItem
 * entries, and copy or clone objects property by property. GetPorpAttribInternal is the common
 * base: the Check methods, the field-name lookups and Copy all decide from the argument values it
 * returns, one per matching attribute usage. Copy walks the source's public properties, recurses
 * into children marked with IXmlChildsAttribute and skips properties whose ignore attributes
 * forbid writing. Clone builds on Copy. The four file methods forward to IXmlOption unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using telvenia.data;

namespace telvenia.util {
    /// <summary>
    /// 反射方法
    /// </summary>
    public static partial class Reflection {
        //保存XML文件对象
        public static void SaveXmlObj(string _file ,object _obj) {
            IXmlOption.SaveXmlObj(_file, _obj);
        }

        //保存二进制对象
        public static void SaveBinaryObj(string _file, object _obj) {
            IXmlOption.SaveBinaryObj(_file, _obj);
        }

        //加载XML文件对象
        public static void LoadXmlObj(string _file, object _obj) {
            IXmlOption.LoadXmlObj(_file, _obj);
        }

        //加载二进制对象
        public static void LoadBinaryObj(string _file, object _obj) {
            IXmlOption.LoadBinaryObj(_file, _obj);
        }

        ///<summary>
        /// 复制_src对象到_dst对象，具有[IXmlIgnoreAttribute(IXmlIgnoreAction.Write)]的特性时，将会跳过自动拷贝
        ///</summary>
        public static void Copy(object _src, object _dst) {
            // If either side is null, the copy ends silently. This also makes a null child on
            // either side a no-op in the recursive call below.
            if (_src == null || _dst == null) { return; }

            Type srcType = _src.GetType();
            Type dstType = _dst.GetType();
            // Children are followed only when both objects have the same runtime type, because the
            // child is then read from the destination with the source's PropertyInfo.
            bool sameType = srcType.Equals(dstType);
            //复制数据
            //源对象属性集合
            PropertyInfo[] srcProps = srcType.GetProperties();
            // Values are assigned as they are read, so a reference-typed property ends up sharing
            // the same object between source and destination.
            object value;
            // The child check comes before the ignore checks, so a child property that also
            // carries IXmlIgnoreAttribute is still copied into.
            PropertyInfo dstProp;
            //依次处理源对象属性
            foreach (PropertyInfo prop in srcProps) {
                //跳过不可读或私有对象
                if (!prop.CanRead || prop.GetMethod == null || !prop.GetMethod.IsPublic) { continue; }

                //判断对象的类型是否已经配置为支持子属性的功能，此功能已经实现，子对象可以作为属性
                if (CheckPropAttribEqual(prop, typeof(IXmlChildsAttribute))) {
                    //子对象
                    if (sameType) {
                        //值
                        object srcChild = prop.GetValue(_src);
                        // The destination's existing child object receives the values and no new
                        // child is created, so a null destination child stays null.
                        object dstChild = prop.GetValue(_dst);
                        Copy(srcChild, dstChild);
                    }

                    //获取到子对象后，跳过处理，认为子对象已经拷贝完毕
                    continue;
                }
                

                //如果成员配置写入操作被忽略，将会跳过拷贝，特别是合并的时候，不拷贝
                if (CheckPropIgnoreAttribute(prop, IXmlIgnoreAction.Write)) { continue; }
                //对象可读可写
                if (!prop.CanWrite || !prop.CanRead) { continue; }
                //获取值
                value = prop.GetValue(_src);
                //开始赋值
                dstProp = dstType.GetProperty(prop.Name);
                // Destination properties are matched by name only; a source property with no
                // same-named public property on the destination is skipped.
                if (dstProp == null) { continue; }
                //如果成员配置写入操作被忽略，将会跳过拷贝，特别是合并的时候，不拷贝
                if (CheckPropAttribEqual(dstProp, typeof(IXmlIgnoreAttribute))) { continue; }
                //必须可以写入
                if (!dstProp.CanWrite || dstProp.SetMethod == null || !dstProp.SetMethod.IsPublic) {
                    continue;
                }

                //属性赋值
                dstProp.SetValue(_dst, value);
            }
        }

        /// <summary>
        /// 检查对象的指定属性是否配置了指定值，如果不是Attribute对象本身的值，将会匹配成员变量序列匹配
        /// 如果没有配置指定的成员变量，将会返回失败，因此，不要匹配类型指定的额外成员变量
        /// 如果仅仅匹配配置值的话，却只能匹配成员变量序列的第一个参数
        /// </summary>
        /// <param name="_item">属性对象</param>
        /// <param name="_attrib">目标Attrib类型</param>
        public static bool CheckPropAttribEqual(PropertyInfo _item, Type _attrib) {
            // Passing null for both name and value reduces the test to whether the property
            // carries the attribute at all.
            return CheckPropAttribEqual(_item, _attrib, null, null);
        }

        /// <summary>
        /// 检查对象的指定特性是否等于指定参数
        /// 如果没有配置指定的成员变量，将会返回失败
        /// </summary>
        /// <param name="_item">属性对象</param>
        /// <param name="_attrib">指定的特性</param>
        /// <param name="_attName">特性指定的成员变量</param>
        /// <param name="_attValue">成员变量对应的特性值，如果为空，表示判断属性是否配置特性</param>
        public static bool CheckPropAttribEqual(PropertyInfo _item, Type _attrib, string _attName, object _attValue) {
            // With no _attName, atts holds the first constructor argument of each matching usage.
            // With a name, it holds the value of that named argument from each usage that sets it.
            object[] atts = GetPorpAttribInternal(_item, _attrib, _attName);
            if (atts == null || atts.Length == 0) { return false; }

            //如果输入的指定属性的值为空，表示判断是否配置某特性，只要属性配置了，就算配置了
            if (_attValue == null) { return true; }

            if (atts.Length == 0) { return false; }

            // Only the first matching usage is compared, using object.Equals, so the boxed types
            // must match as well as the values.
            return object.Equals(atts[0], _attValue);
        }

        /// <summary>
        /// 检查对象的指定属性是否配置了指定值，如果不是Attribute对象本身的值，将会匹配成员变量序列匹配
        /// 如果没有配置指定的成员变量，将会返回成功，因此不要匹配类型指定的额外成员变量，
        /// 如果仅仅匹配配置值的话，却只能匹配成员变量序列的第一个参数
        /// </summary>
        /// <param name="_item">属性对象</param>
        /// <param name="_attrib">目标Attrib类型</param>
        public static bool CheckPropAttribNotEqual(PropertyInfo _item, Type _attrib) {
            // The negation of the presence test: true when the property lacks the attribute, false
            // when it carries it in any form.
            return CheckPropAttribNotEqual(_item, _attrib, null, null);
        }

        /// <summary>
        /// 检查对象的指定特性是否等于指定参数
        /// 如果没有配置指定的成员变量，将会返回失败
        /// </summary>
        /// <param name="_item">属性对象</param>
        /// <param name="_attrib">指定的特性</param>
        /// <param name="_attName">特性指定的成员变量</param>
        /// <param name="_attValue">成员变量对应的特性值，如果为空，表示判断属性是否配置特性</param>
        public static bool CheckPropAttribNotEqual(PropertyInfo _item, Type _attrib, string _attName, object _attValue) {
            object[] atts = GetPorpAttribInternal(_item, _attrib, _attName);
            // A property without the attribute gets an empty array and counts as not equal.
            if (atts == null || atts.Length == 0) { return true; }

            //如果输入的指定属性的值为空，表示判断是否配置某特性，只要属性配置了，就算配置了
            if (_attValue == null) { return false; }

            // A present attribute counts as not equal only when its first collected value differs
            // from _attValue under object.Equals.
            return !object.Equals(atts[0], _attValue);
        }

        /// <summary>
        /// 检查属性对象是否配置了忽略操作
        /// </summary>
        /// <param name="_item"></param>
        /// <param name="_value"></param>
        /// <returns></returns>
        public static bool CheckPropIgnoreAttribute(PropertyInfo _item, IXmlIgnoreAction _value) {
            // Reads the first constructor argument of each IXmlIgnoreAttribute on the property;
            // with no such attribute, nothing is ignored.
            object[] attribs = GetPorpAttribInternal(_item, typeof(IXmlIgnoreAttribute));
            if (attribs == null || attribs.Length == 0) { return false; }
            //_value为Default时，视为已忽略
            if (_value == IXmlIgnoreAction.Default) { return true; }
            //不带参数的[IXmlIgnore]忽略所有操作
            if (attribs[0] == null) { return true; }
            // The argument is unboxed to the flags enum and tested by bit mask. The result is true
            // only when every bit of _value is set, e.g. an attribute value of Write asked about
            // Write gives true.
            IXmlIgnoreAction val = (IXmlIgnoreAction)attribs[0];
            //判断是否配置了执行操作
            return (val & _value) == _value ? true : false;
        }//func-end

        /// <summary>
        /// 读取属性对象的指定Attribute对象的值，返回成员变量序列匹配的第一个成员变量
        /// </summary>
        /// <param name="_item"></param>
        /// <param name="_targetAttrib"></param>
        /// <returns></returns>
        public static object[] GetPorpAttribInternal(PropertyInfo _item, Type _targetAttrib) {
            return GetPorpAttribInternal(_item, _targetAttrib, null);
        }

        /// <summary>
        /// 读取属性对象的指定Attribute对象的值，返回成员变量序列匹配的第一个成员变量
        /// </summary>
        /// <param name="_item"></param>
        /// <param name="_targetAttrib"></param>
        /// <returns></returns>
        public static object[] GetPorpAttribInternal(PropertyInfo _item, Type _targetAttrib, string _argName) {
            IEnumerable<CustomAttributeData> _atts = _item.CustomAttributes;
            if(_atts == null) { return null; }

            // The result is an empty array, not null, when no usage matches, so callers that test
            // Length treat the attribute as absent.
            List<object> args = new List<object>();
            //匹配标志
            foreach (CustomAttributeData att in _item.CustomAttributes) {
                // The attribute type must match exactly; a usage of a class derived from
                // _targetAttrib is not collected.
                if (!att.AttributeType.Equals(_targetAttrib)) { continue; }
                //指定名称
                if (string.IsNullOrEmpty(_argName)) {
                    // Without a name, the first constructor argument is collected; attribute usages
                    // with no arguments add null, so they still count as present.
                    args.Add(att.ConstructorArguments.Count > 0 ? att.ConstructorArguments[0].Value : null);
                } else {
                    // A usage that sets only constructor arguments contributes nothing when a
                    // named argument is asked for.
                    if (att.NamedArguments.Count == 0) { continue; }
                    //读取成员变量
                    foreach (CustomAttributeNamedArgument arg in att.NamedArguments) {
                        // Member names match case-insensitively, and only the first matching named
                        // argument of each usage is taken.
                        if (string.Compare(arg.MemberName, _argName, true) == 0) {
                            // An enum-typed value is handed back as its enum, not as the
                            // underlying integer, so it compares equal to the enum value.
                            CustomAttributeTypedArgument typed = arg.TypedValue;
                            args.Add(typed.ArgumentType.IsEnum ? Enum.ToObject(typed.ArgumentType, typed.Value) : typed.Value);
                            break;
                        }
                    }
                }
            }//loop-end
            return args.ToArray();
        }//func-end

        /// <summary>
        /// 获取对象可读的属性字段名集合，一般都仅仅返回一个字段名称，当配置多个，就返回多个字段名称
        /// </summary>
        /// <param name="_item"></param>
        /// <returns></returns>
        public static string[] GetPropReadFieldNames(PropertyInfo _item) {
            // The property name is always the first field name. Each attribute argument is
            // appended after a "|", and the whole string is split on ASCII and full-width
            // separators. E.g. property Title with the argument "caption,name" gives Title,
            // caption, name; a null argument leaves an empty piece that RemoveEmptyEntries drops.
            string names = _item.Name;
            //配置属性字段值
            object[] attribs = GetPorpAttribInternal(_item, typeof(IXmlReadFieldAttribute), null);
            if (attribs != null) {
                foreach (object name in attribs) {
                    names = names + "|" + name;
                }
            }
            //分割字段名
            return names.Split(new string[] { " ", ";", ",", "|", "，", "、", "；" }, StringSplitOptions.RemoveEmptyEntries);
        }//func-end

        /// <summary>
        /// 获取对象可写的属性字段名，
        /// </summary>
        /// <param name="_item"></param>
        /// <returns></returns>
        public static string GetPropWriteFieldName(PropertyInfo _item) {
            // The first constructor argument of an IXmlWriteFieldAttribute replaces the property
            // name. Without one, or with a null argument, the property name is used.
            string fieldname = _item.Name;
            //配置属性字段值
            object[] attribs = GetPorpAttribInternal(_item, typeof(IXmlWriteFieldAttribute), null);
            if (attribs != null && attribs.Length != 0 && attribs[0] != null) {
                fieldname = attribs[0].ToString();
            }
            return fieldname;
        }

        /// <summary>
        /// 获取对象的属性值集合，不需要知道具体是什么类型
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_fieldNames"></param>
        /// <returns></returns>
        public static IXmlItem[] GetPropValues(object _data, string[] _fieldNames) {
            // A null object gives an empty array rather than null.
            if (_data == null) { return new IXmlItem[0]; }
            List<IXmlItem> list = new List<IXmlItem>();
            //读取对象信息
            PropertyInfo[] props = _data.GetType().GetProperties();
            foreach (PropertyInfo prop in props) {
                // A null or empty name list selects every public property. Otherwise names are
                // matched case-insensitively against property names, not configured field names,
                // and results follow GetProperties order rather than the order of the list.
                if (_fieldNames == null || _fieldNames.Length == 0) {
                    //添加所有 
                    list.Add(new IXmlItem(prop.Name, "") { Value = prop.GetValue(_data) });
                }else {
                    //查找添加
                    foreach (string name in _fieldNames) {
                        if (string.Compare(name, prop.Name, true) == 0) {
                            // Each item carries the property name as Key, an empty Text and the
                            // raw value in Value, so the item's conversion methods, which read
                            // Text, do not see the value.
                            list.Add(new IXmlItem(prop.Name, "") { Value = prop.GetValue(_data) });
                            break;
                        }
                    }//loop-end
                }
            }//loop-end
            return list.ToArray();
        }//func-end

        /// <summary>
        /// 获取对象的符合可写字段名列表的属性集合
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_fieldNames"></param>
        /// <returns></returns>
        public static PropertyInfo[] GetPropInfoArrayByWriteFieldNames(object _data, string[] _fieldNames) {
            if (_data == null) { return new PropertyInfo[0]; }
            List<PropertyInfo> list = new List<PropertyInfo>();
            //读取对象信息
            PropertyInfo[] props = _data.GetType().GetProperties();
            foreach (PropertyInfo prop in props) {
                if (_fieldNames == null || _fieldNames.Length == 0) {
                    //添加所有 
                    list.Add(prop);
                } else {
                    // Properties are matched by their write field name, so a property renamed by
                    // IXmlWriteFieldAttribute is found only under its configured name.
                    string fieldvalue = GetPropWriteFieldName(prop);
                    //查找添加
                    foreach (string name in _fieldNames) {
                        if (string.Compare(name, fieldvalue, true) == 0) {
                            list.Add(prop);
                            break;
                        }
                    }//loop-end
                }
            }//loop-end
            return list.ToArray();
        }//func-end

        /// <summary>
        /// 获取指定可写字段名的属性信息
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_fieldName"></param>
        /// <returns></returns>
        public static PropertyInfo GetPropInfoByWriteFieldName(object _data, string _fieldName) {
            if (_data == null) { return null; }
            if (string.IsNullOrWhiteSpace(_fieldName)) { return null; }
         
            //读取对象信息
            PropertyInfo[] props = _data.GetType().GetProperties();
            string fieldvalue;
            foreach (PropertyInfo prop in props) {
                fieldvalue = GetPropWriteFieldName(prop);
                // The first property whose write field name matches case-insensitively wins. The
                // method returns null when none matches or the name is blank.
                if (string.Compare(_fieldName, fieldvalue, true) == 0) {
                    return prop;
                }
            }//loop-end
            return null;
        }

        /// <summary>
        /// 获取对象中符合指定特性的属性集合
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_type"></param>
        /// <returns></returns>
        public static PropertyInfo[] GetPropItemsByAttrib(object _data, System.Type _type) {
            if (_data == null) { return new PropertyInfo[0]; }
            List<PropertyInfo> list = new List<PropertyInfo>();
            //读取对象信息
            PropertyInfo[] props = _data.GetType().GetProperties();
            foreach (PropertyInfo prop in props) {
                // Collects each public property that carries exactly this attribute type, whatever
                // its arguments.
                if (CheckPropAttribEqual(prop, _type)) {
                    list.Add(prop);
                }
            }//loop-end
            return list.ToArray();
        }

        /// <summary>
        /// 获取对象的属性值，
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_fieldName"></param>
        /// <returns></returns>
        public static IXmlItem GetPropValue(object _data, string _fieldName) {
            if (_data == null || string.IsNullOrWhiteSpace(_fieldName)) { return null; }

            IXmlItem item = null;
            //读取对象信息
            PropertyInfo[] props = _data.GetType().GetProperties();
            foreach (PropertyInfo prop in props) {
                // Matched case-insensitively on the property name; the first hit is returned as an
                // IXmlItem with the value in Value, and null when nothing matches.
                if (string.Compare(_fieldName, prop.Name, true) == 0) {
                    item = new IXmlItem(prop.Name, "") { Value = prop.GetValue(_data) };
                    break;
                }
            }//loop-end
            return item;
        }//func-end

        ///<summary>
        ///创建对象的副本
        ///</summary>
        public static T Clone<T>(T _src) {
            // The cast to object allows a null test for an unconstrained T, and a value-type T is
            // never null here. Activator.CreateInstance<T> requires a public parameterless
            // constructor.
            if (((object)(_src)) == null) { return default(T); }
            //创建
            T newObj = Activator.CreateInstance<T>();
            //复制
            Copy(_src,  newObj);
            //返回
            return newObj;
        }//func-end
    }
}
