using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// Static constructor runs once per type, so these four bindable properties are registered
        /// before any SearchPage instance or XAML binding touches them.
        /// </summary>
        static SearchPage()
        {
            // Default of default(Color) is Color.Default, meaning no explicit colour until a
            // binding or setter supplies one.
            DarkColorProperty =
                BindableProperty.Create("DarkColor", typeof(Color), typeof(SearchPage), default(Color), BindingMode.TwoWay);

            LightColorProperty =
                BindableProperty.Create("LightColor", typeof(Color), typeof(SearchPage), default(Color), BindingMode.TwoWay);

            OutlineColorProperty =
                BindableProperty.Create("OutlineColor", typeof(Color), typeof(SearchPage), default(Color), BindingMode.TwoWay);

            LabelTextColorProperty =
                BindableProperty.Create("LabelTextColor", typeof(Color), typeof(SearchPage), default(Color), BindingMode.TwoWay);
        }

        private static DataTemplate CreateQueryItemTemplate()
        {
            // Factory runs once per displayed row; each item must expose a SearchText property or
            // the cell text stays empty.
            return new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "SearchText");
                return cell;
            });
        }
    }
}
