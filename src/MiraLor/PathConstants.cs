/*
 * Derives every updater path from one root folder under local application data, computed once when
 * the class is first used.
 */
using System;
using System.IO;

namespace MiraLor
{
    /// <summary>
    /// Files and folders of the updater, all under the user's local application data.
    /// </summary>
    public static class PathConstants
    {
        /// <summary>
        /// Must stay above the fields that combine it: static fields initialize in text order, so
        /// below them it would still be null and Path.Combine would throw.
        /// </summary>
        private static readonly string RootDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuareFen");

        public static readonly string AutoUpdaterSettingFile = Path.Combine(RootDirectory, "AutoUpdate", "AutoUpdateSettings.xml");
        public static readonly string SharedSettingsFile = Path.Combine(RootDirectory, "SharedSettings.xml");
        public static readonly string PromotionsDirectory = Path.Combine(RootDirectory, "Promotions");
        public static readonly string PromotionsFileName = Path.Combine(PromotionsDirectory, "Promotions.xml");
        public static readonly string ToastImageLocalDirectory = Path.Combine(PromotionsDirectory, "ToastImages");
    }
}
