using System;
using System.Runtime.InteropServices;

namespace Selnevel.IJ.Common.View.Windows
{
    /// <summary>WindowStylerが使用するWin32 APIを定義するクラスです。</summary>
    internal static class NativeMethods
    {
        /// <summary>デバイスコンテキストの情報を取得します。</summary>
        [DllImport("gdi32.dll")]
        internal static extern int GetDeviceCaps(IntPtr hdc, int index);

        /// <summary>64ビットプロセスでウインドウの情報を取得します。</summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        internal static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int index);

        /// <summary>32ビットプロセスでウインドウの情報を取得します。</summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        internal static extern int GetWindowLongPtr32(IntPtr hWnd, int index);

        /// <summary>64ビットプロセスでウインドウの情報を設定します。</summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        internal static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int index, IntPtr value);

        /// <summary>32ビットプロセスでウインドウの情報を設定します。</summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        internal static extern int SetWindowLongPtr32(IntPtr hWnd, int index, int value);

        /// <summary>ウインドウのシステムメニューのハンドルを取得します。</summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);

        /// <summary>メニュー項目の有効状態を変更します。</summary>
        [DllImport("user32.dll")]
        internal static extern int EnableMenuItem(IntPtr menu, uint id, uint flags);
    }
}
