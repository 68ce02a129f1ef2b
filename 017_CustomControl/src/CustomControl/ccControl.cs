/*
 * Defines two WPF controls that get their look from a default style keyed to their own type and
 * expose their settings as dependency properties. When a template is applied, each control looks
 * for the element named PART_Button and forwards its click as the control's own ccClick event.
 * ccButton listens for the Button's Click and raises ccClick with no arguments. ccImageButton
 * listens for MouseLeftButtonUp on an Image and passes its ButtonTag, so a handler shared by
 * several buttons gets each one's tag. The click path here never reads or changes the properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CustomControl
{
    /// <summary>
    /// OnApplyTemplate casts this part to Button, so clicks are forwarded only when the template
    /// supplies a Button under this name.
    /// </summary>
    [TemplatePart(Name = "PART_Button", Type = typeof(Image))]
    public class ccButton : Control
    {
        /// <summary>
        /// Takes no arguments, so a handler cannot tell which ccButton was clicked from the call
        /// alone.
        /// </summary>
        public delegate void OnClickEventArgs();
        public event OnClickEventArgs ccClick;

        /// <summary>
        /// These fields are filled once by the static constructor, before any instance exists.
        /// </summary>
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty Content_TProperty;
        public static readonly DependencyProperty Content_FProperty;
        public static readonly DependencyProperty FontSizeValueProperty;

        /// <summary>
        /// Set in OnApplyTemplate; it stays null when the template has no element with that name.
        /// </summary>
        Button p_Button;

        static ccButton()
        {
            // Defaults are Value false, both contents empty, and font size 26.
            ValueProperty = DependencyProperty.Register("Value", typeof(bool), typeof(ccButton), new UIPropertyMetadata(false));
            Content_TProperty = DependencyProperty.Register("Content_T", typeof(string), typeof(ccButton), new UIPropertyMetadata(""));
            Content_FProperty = DependencyProperty.Register("Content_F", typeof(string), typeof(ccButton), new UIPropertyMetadata(""));
            FontSizeValueProperty = DependencyProperty.Register("FontSizeValue", typeof(double), typeof(ccButton), new UIPropertyMetadata(26.0));

            // Without this override, WPF would look up Control's default style, and this control's
            // template would not be found.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ccButton), new FrameworkPropertyMetadata(typeof(ccButton)));
        }

        /// <summary>
        /// XAML and bindings set the dependency property directly rather than calling this setter,
        /// so extra logic placed in the setter would be skipped.
        /// </summary>
        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value);  }
        }

        public string Content_T
        {
            get { return (string)GetValue(Content_TProperty); }
            set { SetValue(Content_TProperty, value); }
        }

        public string Content_F
        {
            get { return (string)GetValue(Content_FProperty); }
            set { SetValue(Content_FProperty, value); }
        }

        public double FontSizeValue
        {
            get { return (double)GetValue(FontSizeValueProperty); }
            set { SetValue(FontSizeValueProperty, value); }
        }


        /// <summary>
        /// WPF calls this each time a template is applied, so the part lookup and hookup are redone
        /// for each new template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                // If the element is not a Button, the cast throws and the catch swallows it,
                // leaving p_Button unchanged and adding no handler.
                p_Button = (Button)this.GetTemplateChild("PART_Button");
                if (null != p_Button)
                {
                    p_Button.Click += new RoutedEventHandler(P_Button_Click);
                }

            }
            catch (Exception)
            {
                
            }
        }

        private void P_Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers, the click is ignored.
            ccClick?.Invoke();
        }
    }


    ////////////////////////////////////////
    [TemplatePart(Name = "PART_Button", Type = typeof(Image))]
    public class ccImageButton : Control
    {
        /// <summary>
        /// Handlers receive the ButtonTag of the control that was clicked.
        /// </summary>
        public delegate void OnClickEventArgs(int FuncButton);
        public event OnClickEventArgs ccClick;

        /// <summary>
        /// A plain CLR property rather than a dependency property, so it cannot be a binding
        /// target; it stays 0 unless set.
        /// </summary>
        public int ButtonTag
        {
            set;get;
        }


        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty Content_TProperty;
        public static readonly DependencyProperty Content_FProperty;
        public static readonly DependencyProperty ButtonImage_TProperty;
        public static readonly DependencyProperty ButtonImage_FProperty;
        public static readonly DependencyProperty FontSizeValueProperty;
        public static readonly DependencyProperty ForegroundValueProperty;

        Image p_Button;

        static ccImageButton()
        {
            ValueProperty = DependencyProperty.Register("Value", typeof(bool), typeof(ccImageButton), new UIPropertyMetadata(false));
            Content_TProperty = DependencyProperty.Register("Content_T", typeof(string), typeof(ccImageButton), new UIPropertyMetadata(""));
            Content_FProperty = DependencyProperty.Register("Content_F", typeof(string), typeof(ccImageButton), new UIPropertyMetadata(""));
            ButtonImage_TProperty = DependencyProperty.Register("ButtonImage_T", typeof(System.Windows.Media.Imaging.BitmapSource), typeof(ccImageButton), new UIPropertyMetadata(null));
            ButtonImage_FProperty = DependencyProperty.Register("ButtonImage_F", typeof(System.Windows.Media.Imaging.BitmapSource), typeof(ccImageButton), new UIPropertyMetadata(null));
            // A single brush object in the metadata serves as the default Foreground for every
            // instance.
            FontSizeValueProperty = DependencyProperty.Register("FontSizeValue", typeof(double), typeof(ccImageButton), new UIPropertyMetadata(20.0));
            ForegroundValueProperty = DependencyProperty.Register("ForegroundValue", typeof(System.Windows.Media.Brush), typeof(ccImageButton), new UIPropertyMetadata(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black)));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ccImageButton), new FrameworkPropertyMetadata(typeof(ccImageButton)));
        }

        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Content_T
        {
            get { return (string)GetValue(Content_TProperty); }
            set { SetValue(Content_TProperty, value); }
        }

        public string Content_F
        {
            get { return (string)GetValue(Content_FProperty); }
            set { SetValue(Content_FProperty, value); }
        }

        public System.Windows.Media.Imaging.BitmapSource ButtonImage_T
        {
            get { return (System.Windows.Media.Imaging.BitmapSource)GetValue(ButtonImage_TProperty); }
            set { SetValue(ButtonImage_TProperty, value); }
        }

        public System.Windows.Media.Imaging.BitmapSource ButtonImage_F
        {
            get { return (System.Windows.Media.Imaging.BitmapSource)GetValue(ButtonImage_FProperty); }
            set { SetValue(ButtonImage_FProperty, value); }
        }

        public double FontSizeValue
        {
            get { return (double)GetValue(FontSizeValueProperty); }
            set { SetValue(FontSizeValueProperty, value); }
        }

        public System.Windows.Media.Brush ForegroundValue
        {
            get { return (System.Windows.Media.Brush)GetValue(ForegroundValueProperty); }
            set { SetValue(ForegroundValueProperty, value); }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                // An Image has no Click event, so a release of the left mouse button over it
                // stands in for a click.
                p_Button = (Image)this.GetTemplateChild("PART_Button");
                if (null != p_Button)
                {
                    p_Button.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(P_Button_MouseLeftButtonUp);
                }

            }
            catch (Exception)
            {

            }
        }

        private void P_Button_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // For example, with ButtonTag set to 3 the handler receives 3, and with no tag set it
            // receives 0.
            ccClick?.Invoke(ButtonTag);
        }
    }
}
