using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 状态灯: green while State is true, grey otherwise. Unless State is bound, it follows the
    /// DataContext property named like the control (PLCState, ScaleState of MachineNotify).
    /// </summary>
    public class ucLight : UserControl
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(bool), typeof(ucLight),
            new PropertyMetadata(false, (d, e) => ((ucLight)d).lamp.Fill = (bool)e.NewValue ? Brushes.LimeGreen : Brushes.Gray));

        private readonly Ellipse lamp = new Ellipse { Width = 16, Height = 16, Margin = new Thickness(4), Fill = Brushes.Gray };

        public bool State { get { return (bool)GetValue(StateProperty); } set { SetValue(StateProperty, value); } }

        public ucLight()
        {
            Content = lamp;
            Loaded += (s, e) =>
            {
                if (BindingOperations.GetBinding(this, StateProperty) == null && !string.IsNullOrEmpty(Name))
                    SetBinding(StateProperty, new Binding(Name));
            };
        }
    }
}
