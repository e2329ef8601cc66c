using System.Linq;
using Android;
using Xamarin.Forms;
using Xunit;

namespace DorvoTix.Tests
{
    public class AndroidHeadTests
    {
        [Fact]
        public void StartShowsRecentHeadlinesFromTheServer()
        {
            var headlines = TheApp.Start();

            Assert.Same(headlines, TheApp.Navigation.RootPage);
            Assert.Equal("Recent Cases", Phone.Get(() => headlines.Title));
            Assert.Equal(20, Phone.Get(() => headlines.HeadlinesItems.Count));
            Assert.Empty(Phone.Crashes);
        }
    }
}
