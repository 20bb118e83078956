using MiraLor.Utils.ProductName;
using System.Windows;

namespace OfficeSuite
{
    /// <summary>
    /// A message box captioned with the product name.
    /// </summary>
    public static class MSMessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return MessageBox.Show(text, new ProductNameProvider().ProductName);
        }
    }
}
