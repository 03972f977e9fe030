// Stand-in for Xamarin.Forms: pages, navigation, the application and its resources.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    public class Page : VisualElement
    {
        public string Title { get { return Get<string>(); } set { Set(value); } }
        public Thickness Padding { get { return Get<Thickness>(); } set { Set(value); } }

        /// <summary>
        /// Walks up the Parent links to the nearest NavigationPage, itself included, and gives null
        /// when there is none, unlike Xamarin.Forms, whose Navigation property is never null.
        /// </summary>
        public INavigation Navigation
        {
            get
            {
                for (Element element = this; element != null; element = element.Parent)
                {
                    if (element is NavigationPage navigation)
                        return navigation;
                }
                return null;
            }
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return ConsoleDevice.Alert(title, message, null, cancel);
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return ConsoleDevice.Alert(title, message, accept, cancel);
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        internal virtual void SendAppearing()
        {
            OnAppearing();
        }

        internal virtual void SendDisappearing()
        {
            OnDisappearing();
        }

        internal virtual Page Shown
        {
            get { return this; }
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View m_content;

        public View Content
        {
            get { return m_content; }
            set
            {
                m_content = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return new Element[] { m_content }.Where(child => child != null); }
        }

        internal override void ArrangeChildren()
        {
            Layout.ArrangeContent(m_content, Padding, this);
        }
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        Page m_currentPage;

        public IList<Page> Children { get; }

        public TabbedPage()
        {
            Children = new ElementCollection<Page>(this);
        }

        public Page CurrentPage
        {
            get { return m_currentPage ?? Children.FirstOrDefault(); }
            set
            {
                if (value == CurrentPage)
                    return;
                CurrentPage.SendDisappearing();
                m_currentPage = value;
                ConsoleDevice.LayoutNow();
                value.SendAppearing();
            }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return Children; }
        }

        internal override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        internal override void SendDisappearing()
        {
            CurrentPage?.SendDisappearing();
            base.SendDisappearing();
        }

        internal override void ArrangeChildren()
        {
            CurrentPage?.Arrange(new Rectangle(0, 0, Width, Height));
        }
    }

    public class NavigationPage : Page, INavigation
    {
        readonly List<Page> m_stack = new List<Page>();

        public Color BarBackgroundColor { get { return Get(Color.Default); } set { Set(value); } }
        public Color BarTextColor { get { return Get(Color.Default); } set { Set(value); } }

        public NavigationPage(Page root)
        {
            m_stack.Add(root);
            Adopt(root);
        }

        public static bool GetHasNavigationBar(Page page)
        {
            return page.Get(true, "NavigationPage.HasNavigationBar");
        }

        public static void SetHasNavigationBar(Page page, bool value)
        {
            page.SetValue("NavigationPage.HasNavigationBar", value);
        }

        public Page CurrentPage
        {
            get { return m_stack[m_stack.Count - 1]; }
        }

        public IReadOnlyList<Page> NavigationStack
        {
            get { return m_stack; }
        }

        /// <summary>
        /// Finishes at once, with no animation and no check of the page, whereas Xamarin.Forms
        /// throws for a null page or for a page already on the stack.
        /// </summary>
        public Task PushAsync(Page page)
        {
            CurrentPage.SendDisappearing();
            m_stack.Add(page);
            Adopt(page);
            ConsoleDevice.LayoutNow();
            page.SendAppearing();
            return Task.FromResult(true);
        }

        public Task<Page> PopAsync()
        {
            if (m_stack.Count < 2)
                return Task.FromResult<Page>(null);
            var page = CurrentPage;
            m_stack.Remove(page);
            page.SendDisappearing();
            ConsoleDevice.LayoutNow();
            CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return m_stack; }
        }

        internal override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage.SendAppearing();
        }

        internal override Page Shown
        {
            get { return CurrentPage.Shown; }
        }

        internal override void ArrangeChildren()
        {
            CurrentPage.Arrange(new Rectangle(0, 0, Width, Height));
        }
    }

    public class Application : Element
    {
        Page m_mainPage;

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get; set; }

        public Application()
        {
            Current = this;
        }

        public Page MainPage
        {
            get { return m_mainPage; }
            set
            {
                m_mainPage = value;
                Adopt(value);
            }
        }

        internal void SendStart()
        {
            OnStart();
        }

        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Only OnStart has a sender here (SendStart), while Xamarin.Forms itself calls OnSleep and
        /// OnResume as the app goes into the background and comes back.
        /// </summary>
        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject target)
        {
            foreach (var setter in Setters)
            {
                var property = target.GetType().GetProperty(setter.Property);
                property.SetValue(target, XamlConvert.ToType(setter.Value, property.PropertyType));
            }
        }
    }

    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static bool GetUseSafeArea(BindableObject element)
        {
            return element.Get(false, "Page.UseSafeArea");
        }

        public static void SetUseSafeArea(BindableObject element, bool value)
        {
            element.SetValue("Page.UseSafeArea", value);
        }
    }
}
