/*
 * Draws a level meter whose bar, valueRect, is sized from Value as a fraction of the meter's
 * height. The bar is recomputed when Value changes and again after every layout pass, because the
 * meter's ActualHeight is only known once layout has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSD100.DefaultSkin.Controls
{
    /// <summary>
    /// VuControl
    /// </summary>
    public partial class VuControl : UserControl
    {
        /// <summary>
        /// DevProperty
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(VuControl),
            new PropertyMetadata(new PropertyChangedCallback(ValueChanged)));
        public static readonly DependencyProperty CenterXProperty =
              DependencyProperty.Register(
              "CenterX",
              typeof(double),
              typeof(VuControl)
            );
        public static readonly DependencyProperty CenterYProperty =
            DependencyProperty.Register(
            "CenterY",
            typeof(double),
            typeof(VuControl)
            );


        #region Constructor
        public VuControl()
        {
            InitializeComponent();
        }
        #endregion

        #region EventHandler
        /// <summary>
        /// ValueChanged
        /// </summary>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for VuControl's Value, so d is always a VuControl.
            // The method never reads e, so the layout handler can pass a default.
            VuControl This = d as VuControl;

            double height = This.vu.ActualHeight * This.Value;

            // valueRect takes the height that Value leaves over: with ActualHeight 100 and Value
            // 0.3, height is 30 and valueRect gets 70. Before the first layout, ActualHeight is 0,
            // so valueRect gets 0 whatever Value is.
            This.valueRect.Height = This.vu.ActualHeight - height;
        }
        #endregion

        #region Properties
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        
        public double CenterX
        {
            get { return (double)GetValue(CenterXProperty); }
            set
            {
                // The setter stores half of what it is given, so a vuReflect width of 40 reaches
                // here as 20 and is stored as 10.
                SetValue(CenterXProperty, value / 2.0);
            }
        }
        public double CenterY
        {
            get { return (double)GetValue(CenterYProperty); }
            set
            {
                SetValue(CenterYProperty, value / 2.0);
            }
        }
        #endregion


        private void vuReflect_LayoutUpdated(object sender, EventArgs e)
        {
            // Center Position Change Due to be TemplateParts
            this.CenterX = this.vuReflect.ActualWidth / 2.0;
            this.CenterY = this.vuReflect.ActualHeight / 2.0 + 2.0;
        }

        private void VuControl_LayoutUpdated(object sender, EventArgs e)
        {
            VuControl.ValueChanged(this, default(DependencyPropertyChangedEventArgs));
        }

    }
}
