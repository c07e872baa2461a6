/*
 * Popup frame whose title, sub-title, info text, body and footer come from dependency properties.
 * When the popup loads, or becomes visible again after loading, it moves keyboard focus into its
 * content. A visible text box in the body comes first, then a visible password box, and otherwise
 * the first visible footer button. FindVisibleDescendant is the visual tree search behind that
 * focus step, and it is also public.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DDTool.UI.Common.PopupWindow
{
    /// <summary>
    /// Interaction logic for PopupWindow.xaml
    /// </summary>
    public partial class PopupWindow : UserControl
    {
        /// <summary>
        /// Each string property defaults to an empty string and each content property to null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(PopupWindow), new PropertyMetadata(string.Empty));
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

        public static readonly DependencyProperty TitleInfoProperty =
            DependencyProperty.Register(nameof(TitleInfo), typeof(string), typeof(PopupWindow), new PropertyMetadata(string.Empty));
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

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register(nameof(SubTitle), typeof(string), typeof(PopupWindow), new PropertyMetadata(string.Empty));
        public string SubTitle
        {
            get
            {
                return (string)GetValue(SubTitleProperty);
            }
            set
            {
                SetValue(SubTitleProperty, value);
            }
        }

        public static readonly DependencyProperty BodyProperty =
            DependencyProperty.Register(nameof(Body), typeof(object), typeof(PopupWindow), new PropertyMetadata(null));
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
            DependencyProperty.Register(nameof(Footer), typeof(object), typeof(PopupWindow), new PropertyMetadata(null));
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

        public PopupWindow()
        {
            InitializeComponent();
        }

        private void PopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            FocusEachTarget();
        }

        private void PopupWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the popup needs no focus change, so only a change to visible continues.
            if (e.NewValue is bool && !(bool)e.NewValue)
            {
                return;
            }
            // Before the first load, the Loaded handler does the focusing, so this check avoids a
            // second pass.
            if (!IsLoaded)
            {
                return;
            }
            FocusEachTarget();
        }

        private void FocusEachTarget()
        {
            // Focusing is queued on the dispatcher and runs after a 50 ms delay. The search
            // therefore sees the tree as it stands at that moment, not as it was during the event.
            _ = Dispatcher.BeginInvoke(async () =>
            {
                await Task.Delay(50);
                var foocusedButton = FindVisibleDescendant<Button>(footerContent.Content);
                var focusedTextBox = FindVisibleDescendant<TextBox>(Body);
                var focusedPasswordBox = FindVisibleDescendant<PasswordBox>(Body);
                // The footer button gets focus only when the body has neither a visible text box
                // nor a visible password box; when both exist, the text box wins over the password
                // box.
                if (foocusedButton != null
                    && focusedTextBox == null
                    && focusedPasswordBox == null)
                {
                    _ = Keyboard.Focus(foocusedButton);
                }
                else if (focusedTextBox != null)
                {
                    _ = Keyboard.Focus(focusedTextBox);
                    // Existing text is selected so typing replaces it; empty text is left alone.
                    if (focusedTextBox.Text != string.Empty)
                    {
                        focusedTextBox.SelectAll();
                    }
                }
                else if (focusedPasswordBox != null)
                {
                    _ = Keyboard.Focus(focusedPasswordBox);
                }
            });
        }

        // xのすべての子を含めて、タイプTの最初の可視子孫要素を見つける
        public static T? FindVisibleDescendant<T>(object ancestor) where T : DependencyObject
        {
            // An ancestor that is not a DependencyObject, such as a plain data object used as
            // Body, gives null, so nothing inside it is searched.
            if (ancestor is not DependencyObject dep)
            {
                return null;
            }

            var count = VisualTreeHelper.GetChildrenCount(dep);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(dep, i);                
                // The search is depth first in child order. A child of type T becomes the
                // candidate and its own children are not searched; any other child is searched
                // recursively.
                T? foundDescendant = child is T descendant ? descendant : FindVisibleDescendant<T>(child);
                if (foundDescendant != null)
                {
                    //子孫が見つかった
                    if (foundDescendant is Control control)
                    {
                        // Only visible Control candidates are returned. An invisible match is
                        // skipped and the search moves on to the next sibling.
                        if (control.IsVisible)
                        {
                            return foundDescendant;
                        }
                    }
                }
            }

            //見つからなかった
            return null;
        }
    }
}
