/*
 * Marker attributes and enums that steer how IXmlOption maps public properties to an option file.
 * IXmlChilds turns a property into a nested group of its object's own properties. IXmlEncrypt
 * picks how a value is encoded. The IXmlIgnoreAction flags are what IXmlOption passes to its
 * ignore check. The read/write field and primary key attributes hold no state.
 */
using System;
using System.Data;

using telvenia.util;

namespace telvenia.data
{
    /// <summary>
    /// Xml的操作子集
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IXmlChildsAttribute : Attribute
    {
        public IXmlChildsAttribute()
        {
        }
    }
    /// <summary>
    /// 忽略Xml、path、file的操作
    /// </summary>
    public class IXmlIgnoreAttribute : Attribute
    {
        public IXmlIgnoreAttribute()
        {
    
        }
        public IXmlIgnoreAttribute(IXmlIgnoreAction _action)
        {
        }
    }
    /// <summary>
    /// 加密类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IXmlEncryptAttribute : Attribute
    {
        /// <summary>
        /// These defaults match the DefaultValue attributes below, so a bare [IXmlEncrypt] means
        /// Base64 text in the UNICODE code page.
        /// </summary>
        public IXmlEncryptAttribute() 
        {
            Mode = IXmlEncryptMode.BASE64;
            CodePage = CodePage.UNICODE;
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(IXmlEncryptMode.BASE64)]
        public IXmlEncryptMode Mode { get; set; }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(telvenia.util.CodePage.UNICODE)]
        public CodePage CodePage { get; set; }
    }

    public class IXmlReadFieldAttribute : Attribute
    {
        public IXmlReadFieldAttribute() { }
        public IXmlReadFieldAttribute(string _name) { }
    }
    public class IXmlWriteFieldAttribute : Attribute
    {
        public IXmlWriteFieldAttribute() { }
        public IXmlWriteFieldAttribute(string _name) { }
    }
    public class IXmlPrimaryKeyAttribute : Attribute
    {
        public IXmlPrimaryKeyAttribute() { }
    }


}

namespace telvenia.data
{
    /// <summary>
    /// 忽略的操作（标志位）；Default 表示所有操作都忽略
    /// </summary>
    [Flags]
    public enum IXmlIgnoreAction
    {
        Default = 0,
        Read = 1,
        Write = 2,
        /// <summary>
        /// IXmlOption passes only ReadFile and WriteFile to its ignore check: ReadFile when loading
        /// XML, and WriteFile when saving either format and when reading the binary stream.
        /// </summary>
        ReadFile = 4,
        WriteFile = 8,
    }

    /// <summary>
    /// 字符串属性的保存方式
    /// </summary>
    public enum IXmlEncryptMode
    {
        NONE = 0,
        BASE64,
        RSA,
        ENCRYPT,
    }
}
