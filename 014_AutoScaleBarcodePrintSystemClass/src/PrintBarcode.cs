/*
 * Models one label job: a station and printer name, a copy count, page settings, and lists of text
 * and barcode items. Each nested type carries its values in the same order and types as one
 * BaseTSCPrint call. PrintSetup fits setup, PrintCode fits barcode, and PrintWord fits
 * windowsfont, so an object's properties line up one for one with that call's arguments.
 * LoadDeviceXml keeps a static list of these objects.
 */
using System.Collections.Generic;

namespace AutoScale.BarcodePrint.SystemClass
{
    public class PrintBarcode
    {
        /// <summary>
        /// These are plain backing fields. No property validates or changes its value, and the
        /// reference fields start null because none has an initializer.
        /// </summary>
        string _stationName;
        string _printName;
        int _qty;
        PrintSetup _printSetup;
        List<PrintWord> _printWords;
        /// <summary>
        /// A job has one PrintSetup but lists of words and codes, so it carries a single page setup
        /// and any number of items.
        /// </summary>
        List<PrintCode> _printCodes;

        public string StationName
        {
            get { return _stationName; }
            set { _stationName = value; }
        }
        public string PrintName
        {
            get { return _printName; }
            set { _printName = value; }
        }
        /// <summary>
        /// PrintQty is backed by _qty. Nothing here bounds it, so zero or negative counts are
        /// stored as given.
        /// </summary>
        public int PrintQty
        {
            get { return _qty; }
            set { _qty = value; }
        }
        public PrintSetup printSetup
        {
            get { return _printSetup; }
            set { _printSetup = value; }
        }
        /// <summary>
        /// The class never creates these lists, so callers must assign them before adding items or
        /// iterating.
        /// </summary>
        public List<PrintWord> printWords
        {
            get { return _printWords; }
            set { _printWords = value; }
        }
        public List<PrintCode> printCodes
        {
            get { return _printCodes; }
            set { _printCodes = value; }
        }

        /// <summary>
        /// Seven strings in the order of setup's parameters: width, height, speed, density, sensor,
        /// vertical, pchar.
        /// </summary>
        public class PrintSetup
        {
            string _width;
            string _height;
            string _speed;
            string _density;
            string _sensor;
            string _vertical;
            string _pchar;
            public string Width
            {
                get { return _width; }
                set { _width = value; }
            }
            public string Height
            {
                get { return _height; }
                set { _height = value; }
            }
            public string Speed
            {
                get { return _speed; }
                set { _speed = value; }
            }
            public string Density
            {
                get { return _density; }
                set { _density = value; }
            }
            public string Sensor
            {
                get { return _sensor; }
                set { _sensor = value; }
            }
            public string Vertical
            {
                get { return _vertical; }
                set { _vertical = value; }
            }
            public string Pchar
            {
                get { return _pchar; }
                set { _pchar = value; }
            }
        }
                
        /// <summary>
        /// X through Content match windowsfont's eight parameters in type and order. Text and Key
        /// have no counterpart in that call.
        /// </summary>
        public class PrintWord
        {
            int _x;
            int _y;
            int _fontHeight;
            int _rotation;
            int _fontStyle;
            int _fontUnderLine;
            string _faceName;
            string _content;
            string _text;
            string _key;
            public int X
            {
                get { return _x; }
                set { _x = value; }
            }
            public int Y
            {
                get { return _y; }
                set { _y = value; }
            }
            public int FontHeight
            {
                get { return _fontHeight; }
                set { _fontHeight = value; }
            }
            public int Rotation
            {
                get { return _rotation; }
                set { _rotation = value; }
            }
            /// <summary>
            /// The property is named FontStype while its backing field is _fontStyle, so anything
            /// that binds by property name must use FontStype.
            /// </summary>
            public int FontStype
            {
                get { return _fontStyle; }
                set { _fontStyle = value; }
            }
            public int FontUnderLine
            {
                get { return _fontUnderLine; }
                set { _fontUnderLine = value; }
            }
            public string FaceName
            {
                get { return _faceName; }
                set { _faceName = value; }
            }
            public string Content
            {
                get { return _content; }
                set { _content = value; }
            }
            public string Text
            {
                get { return _text; }
                set { _text = value; }
            }
            public string Key
            {
                get { return _key; }
                set { _key = value; }
            }
        }

        /// <summary>
        /// All values are strings, matching barcode: X through Wide fill its first eight parameters
        /// and Code its last, while Text has no slot in that call.
        /// </summary>
        public class PrintCode
        {
            string _x;
            string _y;
            string _codeType;
            string _height;
            string _readable;
            string _rotation;
            string _narrow;
            string _wide;
            string _text;
            string _code;
            /// <summary>
            /// X and Y are strings here but ints in PrintWord, following the different parameter
            /// types of barcode and windowsfont.
            /// </summary>
            public string X
            {
                get { return _x; }
                set { _x = value; }
            }
            public string Y
            {
                get { return _y; }
                set { _y = value; }
            }
            public string CodeType
            {
                get { return _codeType; }
                set { _codeType = value; }
            }
            public string Height
            {
                get { return _height; }
                set { _height = value; }
            }
            public string Readable
            {
                get { return _readable; }
                set { _readable = value; }
            }
            public string Rotation
            {
                get { return _rotation; }
                set { _rotation = value; }
            }
            public string Narrow
            {
                get { return _narrow; }
                set { _narrow = value; }
            }
            public string Wide
            {
                get { return _wide; }
                set { _wide = value; }
            }
            public string Text
            {
                get { return _text; }
                set { _text = value; }
            }
            /// <summary>
            /// Code is the value passed as barcode's final argument.
            /// </summary>
            public string Code
            {
                get { return _code; }
                set { _code = value; }
            }
        }
                
        public void TSCBarcodePrint()
        {            
        }        
    }
}
