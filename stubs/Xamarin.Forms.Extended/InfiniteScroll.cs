// Stand-in for the infinite-scrolling helper of Xamarin.Forms.Extended, which no served package has:
// only the members the pages call, doing the real work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// What InfiniteScrollBehavior asks of the list it scrolls.
    /// </summary>
    public interface IInfiniteScrollLoader
    {
        bool CanLoadMore { get; }
        Task LoadMoreAsync();
    }

    /// <summary>
    /// A list that knows how to fetch its next page: OnLoadMore gives the items, OnCanLoadMore says
    /// whether there is more to fetch.
    /// </summary>
    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
    {
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }
        public Func<bool> OnCanLoadMore { get; set; }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }

        public bool CanLoadMore => OnCanLoadMore?.Invoke() ?? false;

        /// <summary>
        /// Awaits OnLoadMore and appends what it returns; a null result adds nothing.
        /// </summary>
        public async Task LoadMoreAsync()
        {
            if (OnLoadMore == null) return;
            var items = await OnLoadMore();
            if (items != null)
                AddRange(items);
        }
    }

    /// <summary>
    /// Attached to a ListView: when the last item of an InfiniteScrollCollection appears and no load is
    /// running (IsLoadingMore), it asks the collection for its next page.
    /// </summary>
    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty IsLoadingMoreProperty =
            BindableProperty.Create(nameof(IsLoadingMore), typeof(bool), typeof(InfiniteScrollBehavior), false);

        public bool IsLoadingMore
        {
            get => (bool)GetValue(IsLoadingMoreProperty);
            set => SetValue(IsLoadingMoreProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemAppearing -= OnItemAppearing;
            base.OnDetachingFrom(bindable);
        }

        private async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (IsLoadingMore || !(((ListView)sender).ItemsSource is IList list) || !(list is IInfiniteScrollLoader loader))
                return;
            if (list.Count == 0 || !ReferenceEquals(list[list.Count - 1], e.Item) || !loader.CanLoadMore)
                return;
            await loader.LoadMoreAsync();
        }
    }
}
