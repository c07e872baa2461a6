/*
 * Edits a double, SourceValue, through formatted Text that uses the current culture's "N" format
 * with DecimalPlace fraction digits. Arrow keys and the up/down buttons step in whole smallest
 * units. They remove the decimal and group separators from Text, add or subtract the step as an
 * int, and put the decimal point back with Int32ToDouble. The result is clamped to Max or Min and
 * written to SourceValue, whose change handler formats Text again. Typed text is committed only on
 * LostFocus. It is converted to the same integer units and range-checked there, and it falls back
 * to SourceValue when invalid. With SpeedMode on, button clicks build up continuousCount, which
 * raises the step from 1 to 10 to 100 units.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.Common.Controls;

public partial class UpDownTextBox : UserControl
{
    #region [Routed Property] ~---------------------------
    /// <summary>
    /// Sets the fraction digits used in every format and the size of one step unit. With 2, one
    /// unit is 0.01.
    /// </summary>
    public static readonly DependencyProperty DecimalPlaceProperty = DependencyProperty.Register(
        nameof(DecimalPlace),
        typeof(int),
        typeof(UpDownTextBox),
        new PropertyMetadata(0, OnDecimalPlaceChanged));

    public int DecimalPlace
    {
        get
        {
            return (int)GetValue(DecimalPlaceProperty);
        }
        set
        {
            SetValue(DecimalPlaceProperty, value);
        }
    }
    
    /// <summary>
    /// Formats Text again at the new precision. isInDecimalPlaceChanged is set only for the length
    /// of that call, so OnSourceValueChanged and LostFocus, if reached meanwhile, leave Text and
    /// SourceValue alone. An unset (NaN) SourceValue is skipped, so no NaN is formatted into Text.
    /// </summary>
    private static void OnDecimalPlaceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is UpDownTextBox control == false || double.IsNaN(control.SourceValue) == true)
        {
            return;
        }

        control.isInDecimalPlaceChanged = true;
        control.InitializeText();
        control.isInDecimalPlaceChanged = false;
    }

    public static readonly DependencyProperty SourceValueProperty = DependencyProperty.Register(
        nameof(SourceValue),
        typeof(double),
        typeof(UpDownTextBox),
        new PropertyMetadata(double.NaN, OnSourceValueChanged));

    public double SourceValue
    {
        get
        {
            return (double)GetValue(SourceValueProperty);
        }
        set
        {
            SetValue(SourceValueProperty, value);
        }
    }

    /// <summary>
    /// Each new SourceValue becomes Text. With DecimalPlace 2, the value 1234.5 is shown as
    /// "1,234.50" in a culture that groups with commas.
    /// </summary>
    private static void OnSourceValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is UpDownTextBox control == true)
        {
            if (e.NewValue is double newValue == true)
            {
                if (control.isInDecimalPlaceChanged == true)
                {
                    return;
                }

                control.Text = newValue.ToString($"N{control.DecimalPlace}");
            }
        }
    }

    public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
        nameof(Min),
        typeof(double),
        typeof(UpDownTextBox),
        new PropertyMetadata(double.NaN, OnMinChanged));

    public double Min
    {
        get { return (double)GetValue(MinProperty); }
        set
        {
            SetValue(MinProperty, value);
        }
    }

    /// <summary>
    /// The tooltip appears only once both Min and Max are set. OnMaxChanged repeats this logic
    /// because either bound may arrive second. With Min 0, Max 100 and DecimalPlace 1, it reads
    /// "0.0 ~ 100.0".
    /// </summary>
    private static void OnMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is UpDownTextBox control == false || double.IsNaN(control.Min) == true || double.IsNaN(control.Max) == true)
        {
            return;
        }

        control.ToolTip = control.Min.ToString($"N{control.DecimalPlace}") + " ~ " + control.Max.ToString($"N{control.DecimalPlace}");
    }

    public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
        nameof(Max),
        typeof(double),
        typeof(UpDownTextBox),
        new PropertyMetadata(double.NaN, OnMaxChanged));

    public double Max
    {
        get { return (double)GetValue(MaxProperty); }
        set
        {
            SetValue(MaxProperty, value);
        }
    }

    private static void OnMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is UpDownTextBox control == false || double.IsNaN(control.Min) == true || double.IsNaN(control.Max) == true)
        {
            return;
        }

        control.ToolTip = control.Min.ToString($"N{control.DecimalPlace}") + " ~ " + control.Max.ToString($"N{control.DecimalPlace}");
    }

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(Text),
        typeof(string),
        typeof(UpDownTextBox),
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

    public static readonly DependencyProperty CountUpDownExecutedCommandProperty = DependencyProperty.Register(
        nameof(CountUpDownExecutedCommand),
        typeof(ICommand),
        typeof(UpDownTextBox),
        new PropertyMetadata(null));

    public ICommand CountUpDownExecutedCommand
    {
        get
        {
            return (ICommand)GetValue(CountUpDownExecutedCommandProperty);
        }
        set
        {
            SetValue(CountUpDownExecutedCommandProperty, value);
        }
    }

    public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register(
       nameof(ValueChangedCommand),
       typeof(ICommand),
       typeof(UpDownTextBox),
       new PropertyMetadata(null));

    public ICommand ValueChangedCommand
    {
        get
        {
            return (ICommand)GetValue(ValueChangedCommandProperty);
        }
        set
        {
            SetValue(ValueChangedCommandProperty, value);
        }
    }

    public static readonly DependencyProperty LimitTextProperty = DependencyProperty.Register(
        nameof(LimitText),
        typeof(string),
        typeof(UpDownTextBox),
        new PropertyMetadata(string.Empty));

    public string LimitText
    {
        get { return (string)GetValue(LimitTextProperty); }
        set
        {
            SetValue(LimitTextProperty, value);
        }
    }

    /// <summary>
    /// A plain CLR property, so it cannot be bound or styled. When true, button clicks add to
    /// continuousCount.
    /// </summary>
    public bool SpeedMode { get; set; }
    #endregion

    #region [Private Field] ~---------------------------
    /// <summary>
    /// True only while a step writes SourceValue, so TextChanged can tell a step apart from other
    /// text changes.
    /// </summary>
    private bool isUpDownExecuting = false;
    private bool isInDecimalPlaceChanged = false;
    private string previousText = "";
    /// <summary>
    /// Both separators are read once, from the current culture, when the control is built. They
    /// must match the culture that "N" formatting and double.TryParse use, or the separator removal
    /// leaves stray characters behind.
    /// </summary>
    private readonly string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
    private readonly string thousandsSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
    private int continuousCount = 0;

    /// <summary>
    /// A continuousCount of 0–9 steps 1 unit, 10–29 steps 10 units, and 30 or more steps 100 units.
    /// </summary>
    private readonly int speed2Threshold = 10;
    private readonly int speed3Threshold = 30;
    private readonly int spee2Coefficient = 10; // 속도2 단계 계수
    private readonly int spee3Coefficient = 100; // 속도3 단계
    #endregion

    #region [==▣ Constructor ▣==]
    public UpDownTextBox()
    {
        InitializeComponent();
        // Formats whatever SourceValue holds at construction. Values bound later reach Text
        // through OnSourceValueChanged.
        this.InitializeText();
    }
    #endregion

    #region [Method] ~---------------------------
    private void InitializeText()
    {
        this.Text = this.SourceValue.ToString($"N{this.DecimalPlace}");
    }

    /// <summary>
    /// With DecimalPlace 2 and Text "12.34", the separators are removed to give 1234. Adding 1
    /// gives 1235, and Int32ToDouble turns it into 12.35, which is clamped to Max and stored.
    /// OnSourceValueChanged then shows "12.35".
    /// </summary>
    private void ExecuteUp()
    {
        if (double.TryParse(this.Text, out double doubleValue) == false || double.IsNaN(doubleValue) == true)
        {
            return;
        }

        this.isUpDownExecuting = true;
        // This relies on Text having exactly DecimalPlace fraction digits, as the "N" format
        // always produces. Otherwise the removed separator would shift the number by a power of
        // ten.
        double newValue = Int32ToDouble(int.Parse(this.Text.Replace(this.decimalSeparator, "").Replace(this.thousandsSeparator, "")) + this.GetCountUpDownValue(), this.DecimalPlace);

        if (newValue == 1.001) // 개별적으로 1.001을 저장하면 1.0001으로 저장되는 문제 대응
        {
            newValue += 0.0001;
        }

        // Only Max is checked when stepping up. When Max is NaN the comparison is false, so the
        // value is not clamped.
        this.SourceValue = newValue > this.Max == true ? this.Max : newValue;
        this.isUpDownExecuting = false;
        // The command runs after SourceValue is written and the flag is cleared, so handlers see
        // the stepped value.
        this.OnCountUpDownExecuted();
    }

    private void ExecuteDown()
    {
        if (double.TryParse(this.Text, out double doubleValue) == false || double.IsNaN(doubleValue) == true)
        {
            return;
        }

        this.isUpDownExecuting = true;
        double newValue = Int32ToDouble(int.Parse(this.Text.Replace(this.decimalSeparator, "").Replace(this.thousandsSeparator, "")) - this.GetCountUpDownValue(), this.DecimalPlace);
        // Only Min is checked when stepping down. A NaN Min likewise leaves the value unclamped.
        this.SourceValue = newValue < this.Min == true ? this.Min : newValue;
        this.isUpDownExecuting = false;
        this.OnCountUpDownExecuted();
    }

    /// <summary>
    /// Returns the step in smallest units, not as a value. With DecimalPlace 1 and continuousCount
    /// 12, the step is 10 units, which is 1.0.
    /// </summary>
    private int GetCountUpDownValue()
    {
        int result = 1; // 기본 속도. (up/ down 실행 시 최소 단위씩 증감)

        if (this.continuousCount >= this.speed2Threshold && this.continuousCount < this.speed3Threshold)
        {
            result = this.spee2Coefficient;
        }
        else if (this.continuousCount >= this.speed3Threshold)
        {
            result = this.spee3Coefficient;
        }

        return result;
    }

    private void OnCountUpDownExecuted()
    {
        // The command is checked and executed with a null parameter.
        if (this.CountUpDownExecutedCommand != null && this.CountUpDownExecutedCommand.CanExecute(null) == true)
        {
            this.CountUpDownExecutedCommand.Execute(null);
        }
    }
    #endregion

    #region [Utility] ~---------------------------
    // 소수점을 제거 및 포함시켜주는 함수
    public static double Int32ToDouble(int value, int decimalPlace)
    {
        // 소수점이 0일 경우 그대로 반환
        if (decimalPlace <= 0)
        {
            // With no fraction digits, the integer already is the value.
            return value;
        }

        // The four leading zeros give the value an integer part when DecimalPlace is small. With
        // value 5 and decimalPlace 2, "00005" splits into "000" and "05", which parses to 0.05.
        // The sign is removed first and put back at the end. For example, -1234 becomes
        // "00001234", then 12.34, then -12.34.
        string src = $"0000{value}"; // Right() 함수를 사용해도 음수인 경우 예외 발생.
        bool isNegative = false;

        if (value < 0)
        {
            src = $"0000{value * -1}";
            isNegative = true;
        }

        // The last decimalPlace characters become the fraction. The rest, zeros included, becomes
        // the integer part.
        string dec = Right(src, decimalPlace);
        string real = Left(src, src.Length - decimalPlace) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + dec;

        if (double.TryParse(real, out double doubleValue) == true)
        {
            if (isNegative == true)
            {
                return -doubleValue;
            }

            return doubleValue;
        }
        else
        {
            // NaN is returned when the joined string does not parse.
            return double.NaN;
        }
    }

    // VB의 기본 Right() 함수
    private static string Right(string str, int length)
    {
        // Returns the last length characters. A null string gives empty, and a length at or past
        // the end gives the whole string.
        if (length < 0)
        {
            throw new System.ArgumentOutOfRangeException();
        }
        else if (str == null) // Error 0 : Null String
        {
            return "";
        }
        else if (length >= str.Length) // Error 1 : Length is longer than string
        {
            return str;
        }
        else
        {
            return str.Substring(str.Length - length, length);
        }
    }

    // VB의 기본 Left() 함수(length만큼)
    private static string Left(string str, int length)
    {
        // Returns the first length characters, with the same null and over-length rules as Right.
        if (length < 0)
        {
            throw new System.ArgumentOutOfRangeException();
        }
        else if (str == null) // Error 0 : Null String
        {
            return "";
        }
        else if (length >= str.Length) // Error 1 : Length is longer than string
        {
            return str;
        }
        else
        {
            return str.Substring(0, length);
        }
    }
    #endregion

    #region [**Event Method**] ~---------------------------
    private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Counts the current text, not the incoming character. With "123456" a seventh character
        // is allowed, but once seven are present all further input is refused, including input
        // that would replace a selection.
        if (this.textBox.Text.Replace(this.decimalSeparator, string.Empty).Replace(this.thousandsSeparator, string.Empty).Count() > 6)
        {
            e.Handled = true;
            return;
        }

        if (this.DecimalPlace == 0)
        {
            // The regex is not anchored, so input passes if it contains a digit or "-" anywhere.
            // With DecimalPlace above 0, a lone "." is also allowed.
            e.Handled = !new System.Text.RegularExpressions.Regex("[-0-9]").IsMatch(e.Text);
        }
        else
        {
            e.Handled = !(new System.Text.RegularExpressions.Regex("[-0-9]").IsMatch(e.Text) || e.Text == ".");
        }
    }

    private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste) // 무시적 조치. 숫자만 넣어도 오류가 발생해서 처리함.
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Arrow keys step with whatever continuousCount currently gives and never change it. The key
    /// is not marked handled.
    /// </summary>
    private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Up)
        {
            this.ExecuteUp();
            return;
        }

        if (e.Key == Key.Down)
        {
            this.ExecuteDown();
        }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Does nothing until both Min and Max are set, and nothing while the inner box has focus.
        // So typing and focused arrow-key steps do not raise ValueChangedCommand, but changes made
        // while unfocused, such as the reformat after LostFocus, do.
        if (double.IsNaN(this.Min) == true || double.IsNaN(this.Max) == true || this.textBox.IsFocused == true)
        {
            return;
        }

        if (this.ValueChangedCommand != null && this.ValueChangedCommand.CanExecute(null) == true)
        {
            this.ValueChangedCommand.Execute(null);
        }

        if (this.isUpDownExecuting == true) // 코드에서 상하버튼을 통해 숫자가 변경될 경우에 이전 Text 정보 갱신
        {
            this.previousText = this.Text;
            return;
        }
    }

    /// <summary>
    /// Commits typed text. Empty text, or text that does not parse, shows SourceValue again and
    /// leaves it unchanged.
    /// </summary>
    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (this.textBox.Text == string.Empty)
        {
            this.Text = this.SourceValue.ToString($"N{this.DecimalPlace}");
            this.previousText = this.Text;
            return;
        }

        if (double.TryParse(this.Text.Replace(this.thousandsSeparator, ""), out double doubleValue) == false || double.IsNaN(doubleValue) == true)
        {
            this.Text = this.SourceValue.ToString($"N{this.DecimalPlace}");
            this.previousText = this.Text;
            return;
        }

        // Rounds the typed value to DecimalPlace and removes the separators to get integer units.
        // With DecimalPlace 1, "12.34" becomes "12.3" and then 123.
        if (int.TryParse(doubleValue.ToString($"N{this.DecimalPlace}").Replace(this.decimalSeparator, "").Replace(this.thousandsSeparator, ""), out int intValue) == false)
        {
            this.Text = this.SourceValue.ToString($"N{this.DecimalPlace}");
            this.previousText = this.Text;
            return;
        }

        var x = Int32ToDouble(intValue, this.DecimalPlace);
        // Min and Max are converted the same way, so the range check compares exact integers at
        // the displayed precision. With Min 0 and Max 100 at one digit, the limits are 0 and 1000.
        int minIntValue = double.IsNaN(this.Min) == true ? int.MinValue : int.Parse(this.Min.ToString($"N{this.DecimalPlace}").Replace(this.decimalSeparator, "").Replace(this.thousandsSeparator, ""));
        int maxIntValue = double.IsNaN(this.Max) == true ? int.MaxValue : int.Parse(this.Max.ToString($"N{this.DecimalPlace}").Replace(this.decimalSeparator, "").Replace(this.thousandsSeparator, ""));

        // An out-of-range entry, such as "150" (1500 units against 1000), only shows SourceValue
        // again. SourceValue is not changed.
        if (intValue < minIntValue || intValue > maxIntValue)
        {
            this.Text = this.SourceValue.ToString($"N{this.DecimalPlace}");
        }
        else
        {
            if (this.SourceValue != x && this.isInDecimalPlaceChanged == false) // 소수점 자리수 변경 시 예기치 못한 SourceValue 변경 방지
            {
                this.SourceValue = x;
            }

            // Always formats again, so an accepted entry such as "12" is shown as "12.0".
            this.Text = this.SourceValue.ToString($"N{this.DecimalPlace}");
        }

        this.previousText = this.Text;
    }

    private void UpButton_Click(object sender, RoutedEventArgs e)
    {
        this.ExecuteUp();

        // The count rises after the step, so within one press the 11th Click is the first to step
        // 10 units and the 31st the first to step 100.
        if (this.SpeedMode == true)
        {
            this.continuousCount++;
        }
    }

    private void DownButton_Click(object sender, RoutedEventArgs e)
    {
        this.ExecuteDown();

        if (this.SpeedMode == true)
        {
            this.continuousCount++;
        }
    }

    private void UpDownButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        // PreviewMouseUp runs before a button's release Click. So every release resets the count,
        // and it can only climb across Clicks raised while the button stays pressed.
        this.continuousCount = 0;
    }

    private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Clicking anywhere on the grid moves focus into the inner box. The next time focus leaves
        // it, LostFocus commits the text.
        this.textBox.Focus();
    }
    #endregion
}
