/*
 * Holds three settable strings that pair a form name and a control name with a word code; none are
 * checked, and all start null.
 */
using System;

namespace AutoScale.Model
{
    public class WordLangMappingModel
    {
        public String FormName
        {
            get;
            set;
        }
        public String ControlName
        {
            get;
            set;
        }
        public String WordCode
        {
            get;
            set;
        }
    }
}
