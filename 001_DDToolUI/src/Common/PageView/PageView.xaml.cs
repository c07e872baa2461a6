/*
 * Paged form frame with header, body and footer slots, title texts, scroll switches and a row of
 * name plates. Each NamePlate carries a name plus completed, highlighted and collapsed flags for
 * binding. When a new name plate collection is assigned, the frame counts the plates that are not
 * collapsed. It then fills its triangle items control with one item fewer than that count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Common.PageView
{
    /// <summary>
    /// State of one entry in the plate row. Name is fixed at construction, while the three flags
    /// can change later through their setters.
    /// </summary>
    public class NamePlate : PropertyChangeNotifier
    {
        private bool isCompleted;
        private bool isHighlighted;
        private bool isCollapsed;
        public string Name { get; }
        public bool IsCompleted
        {
            get
            {
                return isCompleted;
            }
            set
            {
                _ = SetProperty(ref isCompleted, value);
            }
        }
        public bool IsHighlighted
        {
            get
            {
                return isHighlighted;
            }
            set
            {
                _ = SetProperty(ref isHighlighted, value);
            }
        }
        public bool IsCollapsed
        {
            get
            {
                return isCollapsed;
            }
            set
            {
                _ = SetProperty(ref isCollapsed, value);
            }
        }

        /// <summary>
        /// The constructor assigns through the property setters, not the fields, so initial values
        /// take the same path as later changes.
        /// </summary>
        public NamePlate(string name, bool isCompleted, bool isHighlighted = false, bool isCollapsed = false)
        {
            Name = name;
            IsCompleted = isCompleted;
            IsHighlighted = isHighlighted;
            IsCollapsed = isCollapsed;
        }
    }
    /// <summary>
    /// Interaction logic for PageView.xaml
    /// </summary>
    public partial class PageView : UserControl
    {
        /// <summary>
        /// Title and TitleInfo default to empty strings; Header, Body and Footer default to null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(PageView), new PropertyMetadata(string.Empty));
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public static readonly DependencyProperty VisibilityHintProperty =
            DependencyProperty.Register(nameof(VisibilityHint), typeof(Visibility), typeof(PageView), new PropertyMetadata(Visibility.Visible));
        public Visibility VisibilityHint
        {
            get
            {
                return (Visibility)GetValue(VisibilityHintProperty);
            }
            set
            {
                SetValue(VisibilityHintProperty, value);
            }
        }

        public static readonly DependencyProperty TitleInfoProperty =
            DependencyProperty.Register(nameof(TitleInfo), typeof(string), typeof(PageView), new PropertyMetadata(string.Empty));
        public string TitleInfo
        {
            get
            {
                return (string)GetValue(TitleInfoProperty);
            }
            set
            {
                SetValue(TitleInfoProperty, value);
            }
        }

        /// <summary>
        /// Only replacing the whole collection runs OnNamePlatesChanged; toggling IsCollapsed on an
        /// existing plate later does not recount the triangle items.
        /// </summary>
        public static readonly DependencyProperty NamePlatesProperty =
            DependencyProperty.Register(nameof(NamePlates), typeof(IEnumerable<NamePlate>), typeof(PageView), new PropertyMetadata(null, OnNamePlatesChanged));
        public IEnumerable<NamePlate> NamePlates
        {
            get
            {
                return (IEnumerable<NamePlate>)GetValue(NamePlatesProperty);
            }
            set
            {
                SetValue(NamePlatesProperty, value);
            }
        }
        /// <summary>
        /// Static callback named in the NamePlates metadata. WPF calls it with the control whose
        /// value changed, so obj is normally this PageView.
        /// </summary>
        private static void OnNamePlatesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // A null collection stops here without touching the triangle items.
            if (obj is not PageView pageView
                || pageView?.NamePlates == null)
            {
                return;
            }
            // For example, four plates with one collapsed give three visible plates and two
            // triangle items.
            var triangleCount = pageView.NamePlates.Count(x => !x.IsCollapsed) - 1;

            // With zero or one visible plate the count is below one, and the triangle items are cleared.
            if (triangleCount < 1)
            {
                pageView.triangleItemsControl.ItemsSource = null;
                return;
            }

            // Enumerable.Repeat repeats one shared object, so the items supply only a count and
            // carry no data.
            var triangleDummyItems = new List<object>(Enumerable.Repeat(new object(), triangleCount));
            // Setting ItemsSource replaces whatever triangle items an earlier assignment left.
            pageView.triangleItemsControl.ItemsSource = (IEnumerable)triangleDummyItems;
        }

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(PageView), new PropertyMetadata(null));
        public object Header
        {
            get
            {
                return GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        public static readonly DependencyProperty BodyProperty =
            DependencyProperty.Register(nameof(Body), typeof(object), typeof(PageView), new PropertyMetadata(null));
        public object Body
        {
            get
            {
                return GetValue(BodyProperty);
            }
            set
            {
                SetValue(BodyProperty, value);
            }
        }

        public static readonly DependencyProperty FooterProperty =
            DependencyProperty.Register(nameof(Footer), typeof(object), typeof(PageView), new PropertyMetadata(null));
        public object Footer
        {
            get
            {
                return GetValue(FooterProperty);
            }
            set
            {
                SetValue(FooterProperty, value);
            }
        }

        /// <summary>
        /// Both scroll switches default to true.
        /// </summary>
        public static readonly DependencyProperty IsVerticalScrollEnabledProperty =
            DependencyProperty.Register(nameof(IsVerticalScrollEnabled), typeof(bool), typeof(PageView), new PropertyMetadata(true));
        public bool IsVerticalScrollEnabled
        {
            get
            {
                return (bool)GetValue(IsVerticalScrollEnabledProperty);
            }
            set
            {
                SetValue(IsVerticalScrollEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsHorizontalScrollEnabledProperty =
            DependencyProperty.Register(nameof(IsHorizontalScrollEnabled), typeof(bool), typeof(PageView), new PropertyMetadata(true));
        public bool IsHorizontalScrollEnabled
        {
            get
            {
                return (bool)GetValue(IsHorizontalScrollEnabledProperty);
            }
            set
            {
                SetValue(IsHorizontalScrollEnabledProperty, value);
            }
        }

        public PageView()
        {
            InitializeComponent();
        }
    }
}
