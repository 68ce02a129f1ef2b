using System.Collections.Generic;

namespace AutoScale.Model.XML
{
    /// <summary>
    /// A word of the XML word bank: its code and its text in one language.
    /// </summary>
    public class WordCodeModel
    {
        public string WordCode { get; set; }
        public string LanguageCode { get; set; }
        public string LanguageText { get; set; }
    }

    /// <summary>
    /// The words of one word group of the XML word bank.
    /// </summary>
    public class WordCodeGroupModel
    {
        public string WordGroup { get; set; }
        public List<WordCodeModel> WordCodes { get; set; }
    }
}
