/*
 * Holds the text, colours, enabled state and font size of a run button for WPF binding. It starts
 * as "IDLE" with a fixed RGB background, white text, enabled, at size 14. Every setter stores the
 * value and raises PropertyChanged under its own name even when the value is unchanged, so
 * assigning the same title twice notifies twice.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace MODBUS.MicroScale.Business.PropertyUI
{
    public class RunButtonAttributeNotify : INotifyPropertyChanged
    {
        #region 
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises synchronously on the calling thread. The null check skips the call when nothing
        /// is bound.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 属性变量

        private string _TitleName = "IDLE";
       
        /// <summary>
        /// Each instance creates its own brush, so changing one button's brush does not touch
        /// another's.
        /// </summary>
        private Brush _Background = new SolidColorBrush(Color.FromRgb(230, 146, 4));
       
        private Brush _Foreground = new SolidColorBrush(Colors.White);
    
        private bool _Enable = true;

        private double _FontSize = 14;
        #endregion

        #region 公用属性
        public string TitleName
        {
            get
            {
                return _TitleName;
            }
            set
            {
                // No equality check here, unlike the other models, so each assignment reaches the
                // bound view.
                _TitleName = value;
                this.OnPropertyChanged("TitleName");
            }
        }
        public System.Windows.Media.Brush Background
        {
            get
            {
                return _Background;
            }
            set
            {
                _Background = value;
                this.OnPropertyChanged("Background");
            }
        }
        public System.Windows.Media.Brush Foreground
        {
            get
            {
                return _Foreground;
            }
            set
            {
                _Foreground = value;
                this.OnPropertyChanged("Foreground");
            }
        }
        public bool Enable
        {
            get
            {
                return _Enable;
            }
            set
            {
                _Enable = value;
                this.OnPropertyChanged("Enable");
            }
        }
        public double FontSize
        {
            get
            {
                return _FontSize;
            }
            set
            {
                _FontSize = value;
                OnPropertyChanged("FontSize");
            }
        }
        #endregion
    }
}
