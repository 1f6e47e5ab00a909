using System;

namespace weltarel.Michigan.Jlc.WCF
{
    /// <summary>
    /// 列挙値に対応する文字列(リソース名など)を付ける
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumValueAttribute : Attribute
    {
        public string Value { get; private set; }

        public EnumValueAttribute(string value)
        {
            this.Value = value;
        }
    }
}
