using System.Collections.Generic;

namespace Selnevel.IJ.Common.AppModel.Properties
{
    /// <summary>
    /// プロパティ値の対応表
    /// </summary>
    public sealed class CommonAppModelDictionaries
    {
        /// <summary>
        /// LCIDとISO639-1系言語コードの対応が格納されているディクショナリ
        /// </summary>
        public static IReadOnlyDictionary<string, string> ISOAndLCIDCorrespondenceDictionary { get; } = new Dictionary<string, string>
        {
            {"1033","EN" },
            {"1041","JP" },
            {"1036","FR" },
            {"1040","IT" },
            {"1031","DE" },
            {"3082","ES" },
            {"2052","SC" },
            {"1028","TC" },
            {"1042","KO" },
            {"1049","RU" },
            {"1043","NL" },
            {"1030","DA" },
            {"1035","FI" },
            {"1053","SV" },
            {"1044","NO" },
            {"1046","PT" },
            {"1032","EL" },
            {"1038","HU" },
            {"1029","CS" },
            {"1045","PL" },
            {"1054","TH" },
            {"1057","ID" },
            {"1055","TR" },
            {"1061","ET" },
            {"1062","LV" },
            {"1063","LT" },
            {"1060","SL" },
            {"1051","SK" },
            {"1058","UK" },
            {"1025","AR" },
            {"1026","BG" },
            {"1048","RO" },
            {"1050","HR" },
            {"1066","VI" },
            {"1037","HE" },
            {"1086","MS" },
            {"1027","CA" },
            {"1069","EU" },
        };
    }
}
