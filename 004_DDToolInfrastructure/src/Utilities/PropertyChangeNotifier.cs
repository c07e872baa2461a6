using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// プロパティ変更を通知する基底クラス
    /// </summary>
    public abstract class PropertyChangeNotifier : INotifyPropertyChanged
    {
        /// <summary>
        /// プロパティ変更イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        public void RaisePropertyChanged(string? propertyName = default)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// プロパティ値変更処理
        /// </summary>
        /// <typeparam name="T">ジェネリック型</typeparam>
        /// <param name="target">変更対象</param>
        /// <param name="value">変更値</param>
        /// <param name="propertyName">プロパティ名</param>
        /// <returns>変更結果</returns>
        public bool SetProperty<T>(ref T target, T value, [CallerMemberName] string? propertyName = default)
        {
            // プロパティ値が変更されていない
            if (Equals(target, value))
            {
                // 変更無し
                return false;
            }

            // プロパティ変更
            target = value;
            RaisePropertyChanged(propertyName);

            return true;
        }
    }
}
