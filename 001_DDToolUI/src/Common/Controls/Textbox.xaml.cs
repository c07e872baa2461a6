/*
 * Adds digit, letter and hexadecimal input filters, a password mode and an Enter-key command to a
 * plain text box and a password box that share one set of settings. Every typed character and
 * every whole text or password goes through IsMatch, which uses the AcceptableTexts regex when one
 * is set and otherwise combines the three flags. Whole text that fails the check is put back to
 * previousText, the last accepted value, which both boxes share. While that write-back runs,
 * isInAdjusting is set so that the change events it raises return at once. Accepted passwords are
 * copied into Text, so callers read one property in either mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.Common.Controls;

public partial class Textbox : UserControl
{
    #region [Routed Property] ~---------------------------
    /// <summary>
    /// In password mode, every accepted password change is written here, so a binding on Text sees
    /// the password as it is typed.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(Text),
        typeof(string),
        typeof(Textbox),
        new PropertyMetadata(string.Empty));
    public string Text
    {
        get
        {
            return (string)GetValue(TextProperty);
        }
        set
        {
            SetValue(TextProperty, value);
        }
    }

    public static readonly DependencyProperty AlertTextProperty = DependencyProperty.Register(
        nameof(AlertText),
        typeof(string),
        typeof(Textbox),
        new PropertyMetadata(
             string.Empty));

    public string AlertText
    {
        get { return (string)GetValue(AlertTextProperty); }
        set
        {
            SetValue(AlertTextProperty, value);
        }
    }

    public static readonly DependencyProperty ShowAlertTextProperty = DependencyProperty.Register(
        nameof(ShowAlertText),
        typeof(bool),
        typeof(Textbox),
        new PropertyMetadata(
            false));

    public bool ShowAlertText
    {
        get { return (bool)GetValue(ShowAlertTextProperty); }
        set
        {
            SetValue(ShowAlertTextProperty, value);
        }
    }

    public static readonly DependencyProperty WaterMarkProperty = DependencyProperty.Register(
        nameof(WaterMark),
        typeof(string),
        typeof(Textbox),
        new PropertyMetadata(string.Empty));

    public string WaterMark
    {
        get { return (string)GetValue(WaterMarkProperty); }
        set { SetValue(WaterMarkProperty, value); }
    }

    /// <summary>
    /// Either box runs this on Enter, and only when CanExecute returns true for
    /// EnterKeyCommandParameter.
    /// </summary>
    public static readonly DependencyProperty EnterKeyCommandProperty = DependencyProperty.Register(
       nameof(EnterKeyCommand),
       typeof(ICommand),
       typeof(Textbox),
       new PropertyMetadata(null));

    public ICommand EnterKeyCommand
    {
        get { return (ICommand)GetValue(EnterKeyCommandProperty); }
        set
        {
            SetValue(EnterKeyCommandProperty, value);
        }
    }

    public static readonly DependencyProperty EnterKeyCommandParameterProperty = DependencyProperty.Register(
       nameof(EnterKeyCommandParameter),
       typeof(object),
       typeof(Textbox),
       new PropertyMetadata(null));

    public object EnterKeyCommandParameter
    {
        get { return GetValue(EnterKeyCommandParameterProperty); }
        set
        {
            SetValue(EnterKeyCommandParameterProperty, value);
        }
    }

    public static readonly DependencyProperty IsForNumericProperty = DependencyProperty.Register(
        nameof(IsForNumeric),
        typeof(bool),
        typeof(Textbox),
        new PropertyMetadata(
            false));

    public bool IsForNumeric
    {
        get { return (bool)GetValue(IsForNumericProperty); }
        set
        {
            SetValue(IsForNumericProperty, value);
        }
    }

    public static readonly DependencyProperty IsForHexadecimalProperty = DependencyProperty.Register(
        nameof(IsForHexadecimal),
        typeof(bool),
        typeof(Textbox),
        new PropertyMetadata(
            false));

    /// <summary>
    /// IsForNumeric과 IsForHexadecimal은 둘 중 하나만 true입니다.
    /// 두 속성 둘 다 false일때는 IsForAlphabet만 설정할 수 있습니다.
    /// </summary>
    public bool IsForHexadecimal
    {
        get { return (bool)GetValue(IsForHexadecimalProperty); }
        set
        {
            SetValue(IsForHexadecimalProperty, value);
        }
    }

    public static readonly DependencyProperty IsForAlphabetProperty = DependencyProperty.Register(
        nameof(IsForAlphabet),
        typeof(bool),
        typeof(Textbox),
        new PropertyMetadata(
            false));

    /// <summary>
    /// IsForNumeric 속성이나 IsForHexadecimal 속성과 함께 사용할 수 도 있습니다.
    /// 예. IsForNumeric = true and IsForAlphabet = true
    /// </summary>
    public bool IsForAlphabet
    {
        get { return (bool)GetValue(IsForAlphabetProperty); }
        set
        {
            SetValue(IsForAlphabetProperty, value);
        }
    }

    public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
        nameof(MaxLength),
        typeof(int?),
        typeof(Textbox),
        new PropertyMetadata(0));

    public int? MaxLength
    {
        get { return (int?)GetValue(MaxLengthProperty); }
        set
        {
            SetValue(MaxLengthProperty, value);
        }
    }

    /// <summary>
    /// IsMatch checks this before any flag, so when it is set the flags stop choosing the pattern.
    /// The flags still decide whether paste is blocked and whether whole-text rollback runs. With
    /// only this property set, single typed characters are filtered but pasted text is not.
    /// </summary>
    public static readonly DependencyProperty AcceptableTextsProperty = DependencyProperty.Register(
        nameof(AcceptableTexts),
        typeof(System.Text.RegularExpressions.Regex),
        typeof(Textbox),
        new PropertyMetadata(null));

    /// <summary>
    /// IsForNumeric, IsForHexadecimal, IsForAlphabet보다 우선 순위가 높습니다.
    /// </summary>
    public System.Text.RegularExpressions.Regex AcceptableTexts
    {
        get { return (System.Text.RegularExpressions.Regex)GetValue(AcceptableTextsProperty); }
        set
        {
            SetValue(AcceptableTextsProperty, value);
        }
    }

    public static readonly DependencyProperty IsPasswordProperty = DependencyProperty.Register(
       nameof(IsPassword),
       typeof(bool),
       typeof(Textbox),
       new PropertyMetadata(
           false));

    public bool IsPassword
    {
        get { return (bool)GetValue(IsPasswordProperty); }
        set
        {
            SetValue(IsPasswordProperty, value);
        }
    }
    #endregion

    #region [Private Field]
    /// <summary>
    /// Set only while code writes text back. The TextChanged or PasswordChanged event that write
    /// raises then returns at once instead of checking again and overwriting previousText.
    /// </summary>
    private bool isInAdjusting = false;
    /// <summary>
    /// The last text that passed IsMatch, used as the restore value. The text box and the password
    /// box read and write this same field.
    /// </summary>
    private string previousText = "";
    #endregion

    #region [==▣ Constructor ▣==]
    public Textbox()
    {
        InitializeComponent();
    }
    #endregion

    #region [TextBox]
    /// <summary>
    /// Paste is refused whenever a flag is set, because pasted text does not go through
    /// PreviewTextInput.
    /// </summary>
    private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            if (this.IsForAlphabet == true || this.IsForHexadecimal == true || this.IsForNumeric == true)
            {
                e.Handled = true;
            }
        }
    }

    private void BodyTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            if (this.EnterKeyCommand != null && this.EnterKeyCommand.CanExecute(this.EnterKeyCommandParameter) == true)
            {
                this.EnterKeyCommand?.Execute(this.EnterKeyCommandParameter);
            }

            // Enter is marked handled even with no command or when CanExecute is false, so the key
            // never reaches the box itself.
            e.Handled = true;
        }
    }

    private void BodyTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Only the newly typed characters are checked here, not the whole text. With
        // IsForHexadecimal set, "a" is let through and "g" is refused.
        e.Handled = !this.IsMatch(e.Text);
    }

    private void BodyTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (this.IsForAlphabet == true || this.IsForHexadecimal == true || this.IsForNumeric == true)
        {
            if (this.isInAdjusting == true)
            {
                return;
            }

            // Catches whole-text changes that PreviewTextInput never sees, such as a bound value.
            // With IsForNumeric set and "12a" arriving, the text goes back to the last accepted
            // value. Empty text is always allowed, because every pattern needs at least one
            // character.
            if (this.body.Text != string.Empty && this.IsMatch(this.body.Text) == false)
            {
                this.isInAdjusting = true;
                this.body.Text = previousText;
                this.isInAdjusting = false;
                return;
            }

            // previousText moves forward only after the whole text has passed.
            this.previousText = this.body.Text;
        }
    }

    private void BodyTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (this.IsForAlphabet == true || this.IsForHexadecimal == true || this.IsForNumeric == true)
        {
            if (this.isInAdjusting == true)
            {
                return;
            }

            if (this.body.Text != string.Empty && this.IsMatch(this.body.Text) == false)
            {
                this.isInAdjusting = true;
                this.body.Text = previousText;
                this.isInAdjusting = false;
                return;
            }

            this.previousText = this.Text; // binding된 텍스트를 이전 상태에 저장 (비밀번호 표시/숨김 기능을 위함)
        }
    }

    /// <summary>
    /// 영문 대소문자만 : ^[a-zA-Z]+$
    /// 숫자만 : ^[0-9]+$
    /// 영문 대소문자와 숫자만 : ^[0-9a-zA-Z]+$
    /// 16진수: ^[0-9a-fA-F]+$
    /// </summary>
    private bool IsMatch(string text)
    {
        // Branch order decides the pattern. Numeric with Alphabet gives letters and digits.
        // Numeric alone gives digits. Alphabet alone gives letters. Hexadecimal without Alphabet
        // gives hex, even when Numeric is also set. Hexadecimal with Alphabet but no Numeric, or
        // no flag at all, reaches the final return and accepts anything.
        if (this.AcceptableTexts != null)
        {
            return this.AcceptableTexts.IsMatch(text);
        }

        if (this.IsForNumeric == true && this.IsForAlphabet == true)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(text, "^[0-9a-zA-Z]+$");
        }
        else if (this.IsForNumeric == true && this.IsForHexadecimal == false && this.IsForAlphabet == false)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(text, "^[0-9]+$");
        }
        else if (this.IsForNumeric == false && this.IsForHexadecimal == false && this.IsForAlphabet == true)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(text, "^[a-zA-Z]+$");
        }
        else if (this.IsForHexadecimal == true && this.IsForAlphabet == false)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(text, "^[0-9a-fA-F]+$");
        }

        return true;
    }
    #endregion

    #region [PasswordBox]
    /// <summary>
    /// Unlike the text box, only the Alphabet and Numeric flags block paste here. With only
    /// IsForHexadecimal set, pasted text is checked afterwards by PasswordChanged.
    /// </summary>
    private void PasswordBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            if (this.IsForAlphabet == true || this.IsForNumeric == true)
            {
                e.Handled = true;
            }
        }
    }

    private void PasswordBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            if (this.EnterKeyCommand != null && this.EnterKeyCommand.CanExecute(this.EnterKeyCommandParameter) == true)
            {
                this.EnterKeyCommand?.Execute(this.EnterKeyCommandParameter);
            }

            e.Handled = true;
        }
    }

    private void PasswordBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        e.Handled = !this.IsMatch(e.Text);
    }

    /// <summary>
    /// Handles each password edit in three steps: check it, roll it back if it fails, otherwise
    /// record it. previousText is updated before Text, so both hold the same accepted password.
    /// </summary>
    private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
        if (sender is PasswordBox passwordBox == false)
        {
            return;
        }

        if (this.isInAdjusting == true)
        {
            return;
        }

        // An empty password always passes and is copied into Text as empty.
        if (passwordBox.Password != string.Empty && this.IsMatch(passwordBox.Password) == false)
        {
            this.isInAdjusting = true;
            passwordBox.Password = previousText;
            this.isInAdjusting = false;
            return;
        }

        this.previousText = passwordBox.Password;
        this.Text = passwordBox.Password;
    }

    /// <summary>
    /// Clears the password on every visibility change, both show and hide. Because isInAdjusting is
    /// set, PasswordChanged skips the clear, and Text and previousText keep the last accepted
    /// password.
    /// </summary>
    private void PasswordBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is PasswordBox passwordBox == true)
        {
            this.isInAdjusting = true;
            passwordBox.Password = string.Empty;
            this.isInAdjusting = false;
        }
    }
    #endregion
}
