/*
 * Builds a year-range picker from a label and two stacked sliders whose bounds follow MinimumValue
 * and MaximumValue. Every change to any of the four bindable properties runs OnRangeChanged, which
 * resets both sliders' bounds, moves their thumbs to LowerValue and UpperValue and rewrites the
 * label as "lower - upper". Moving a thumb writes its rounded value back into LowerValue or
 * UpperValue, which runs OnRangeChanged again.
 */
using Xamarin.Forms;

namespace DorvoTix
{
    /// <summary>
    /// The year range of SearchPage: a lower and an upper thumb between MinimumValue and
    /// MaximumValue. No served package has a range slider, so it is made here of two sliders.
    /// </summary>
    public class RangeSlider : ContentView
    {
        public static readonly BindableProperty MinimumValueProperty =
            BindableProperty.Create(nameof(MinimumValue), typeof(double), typeof(RangeSlider), 0d, propertyChanged: OnRangeChanged);

        public static readonly BindableProperty MaximumValueProperty =
            BindableProperty.Create(nameof(MaximumValue), typeof(double), typeof(RangeSlider), 1d, propertyChanged: OnRangeChanged);

        /// <summary>
        /// TwoWay, so a thumb the user moves flows back to whatever this property is bound to.
        /// </summary>
        public static readonly BindableProperty LowerValueProperty =
            BindableProperty.Create(nameof(LowerValue), typeof(double), typeof(RangeSlider), 0d, BindingMode.TwoWay, propertyChanged: OnRangeChanged);

        public static readonly BindableProperty UpperValueProperty =
            BindableProperty.Create(nameof(UpperValue), typeof(double), typeof(RangeSlider), 1d, BindingMode.TwoWay, propertyChanged: OnRangeChanged);

        public double MinimumValue
        {
            get { return (double)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public double MaximumValue
        {
            get { return (double)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        private readonly Slider m_Lower = new Slider();
        private readonly Slider m_Upper = new Slider();
        private readonly Label m_Range = new Label { HorizontalOptions = LayoutOptions.Center };

        public RangeSlider()
        {
            // Rounding snaps a thumb to whole numbers: 1999.6 becomes 2000, and setting the slider
            // back to 2000 leaves LowerValue unchanged, so the exchange stops there.
            m_Lower.ValueChanged += (s, e) => LowerValue = System.Math.Round(e.NewValue);
            m_Upper.ValueChanged += (s, e) => UpperValue = System.Math.Round(e.NewValue);
            Content = new StackLayout { Children = { m_Range, m_Lower, m_Upper } };
            // Runs once with the defaults, so the sliders start at 0 to 1 and the label reads "0 -
            // 1" before any binding is applied.
            OnRangeChanged(this, null, null);
        }

        private static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var range = (RangeSlider)bindable;
            foreach (var slider in new[] { range.m_Lower, range.m_Upper })
            {
                // A slider refuses a minimum above its maximum, so the bound that moves away goes first.
                if (range.MinimumValue > slider.Maximum)
                {
                    // With the sliders at 0 to 1 and the range now 1990 to 2024, the maximum goes
                    // to 2024 first, because setting the minimum to 1990 first would put it above
                    // the old maximum.
                    slider.Maximum = range.MaximumValue;
                    slider.Minimum = range.MinimumValue;
                }
                else
                {
                    slider.Minimum = range.MinimumValue;
                    slider.Maximum = range.MaximumValue;
                }
            }
            range.m_Lower.Value = range.LowerValue;
            range.m_Upper.Value = range.UpperValue;
            range.m_Range.Text = range.LowerValue + " - " + range.UpperValue;
        }
    }
}
