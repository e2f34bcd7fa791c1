using System;
using telvenia.security;

namespace telvenia.data {
    /// <summary>
    /// 配置项
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    public class IXmlItem {
        /// <summary>
        /// 标识
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 保存附加属性
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 创建一个新配置项
        /// </summary>
        public IXmlItem():this("", "", "") { }

        /// <summary>
        /// 创建一个新配置项
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_value"></param>
        public IXmlItem(string _key, string _value):this(_key, _value, ""){ }

        /// <summary>
        /// 创建一个新配置项
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_text"></param>
        /// <param name="_description"></param>
        public IXmlItem(string _key, string _text, string _description) {
            this.Key = _key;
            this.Text = _text;
            this.Value = null;
            this.Description = _description;
            this.Tag = null;
        }

        /// <summary>
        /// 释放
        /// </summary>
        public virtual void Dispose() {
        }

        /// <summary>
        /// 转换为逻辑型
        /// </summary>
        /// <returns></returns>
        public bool ToBoolean() {
            // Only "True"/"False" text in any case converts; any other text, including null,
            // yields false rather than throwing.
            try {
                return Convert.ToBoolean(this.Text);
            } catch {
                return false;
            }
        }

        /// <summary>
        /// 转为短整数
        /// </summary>
        /// <returns></returns>
        public byte ToByte() {
            try {
                // Text outside 0..255 or not a number falls back to 0, so 0 cannot tell a real
                // zero from a failure.
                return Convert.ToByte(this.Text);
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// 转换为整数
        /// </summary>
        /// <returns></returns>
        public int ToInt32() {
            try {
                return Convert.ToInt32(this.Text);
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// 转换为整数
        /// </summary>
        /// <param name="_base"></param>
        /// <returns></returns>
        public int ToInt32(int _base) {
            try {
                // _base must be 2, 8, 10 or 16; any other base throws inside Convert and so also
                // returns 0.
                return Convert.ToInt32(this.Text, _base);
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// 转换为日期型
        /// </summary>
        /// <returns></returns>
        public DateTime ToDateTime() {
            try {
                // Parsing uses the current culture; failure returns DateTime.MinValue (year 1,
                // January 1).
                return Convert.ToDateTime(this.Text);
            } catch {
                return new DateTime(1, 1, 1);
            }
        }

        /// <summary>
        /// 转换为小数值
        /// </summary>
        /// <returns></returns>
        public decimal ToDecimal() {
            try {
                return Convert.ToDecimal(this.Text);
            } catch {
                return decimal.Zero;
            }
        }

        /// <summary>
        /// 转换为单精度浮点数值
        /// </summary>
        /// <returns></returns>
        public float ToSingle() {
            try {
                return Convert.ToSingle(this.Text);
            } catch {
                return 0.0f;
            }
        }

        /// <summary>
        /// 转换为双精度浮点数值
        /// </summary>
        /// <returns></returns>
        public double ToDouble() {
            try {
                return Convert.ToDouble(this.Text);
            } catch {
                return 0.0;
            }
        }

        /// <summary>
        /// 转换为base64字符串
        /// </summary>
        /// <returns></returns>
        public string ToBase64String() {
            // Text is passed straight through; FromBase64 is the reverse step.
            return Base64.EncryptString(this.Text);
        }

        /// <summary>
        /// 从指定数据设置配置项
        /// </summary>
        /// <param name="_base64Value"></param>
        public void FromBase64(string _base64Value) {
            this.Text = Base64.DecryptString(_base64Value);
        }
    }//cls-end
}
