/*
 * Editable copy of the outline settings for a settings screen. Every setter that changes a value
 * recomputes HasChanges, which is true when any value differs from the shared GeneralSettings
 * instance, and IsDifferentFromDefault, which is true when any value differs from the default
 * constants. ResetToDefaults and ReloadFromCurrent change only this copy, and writing back is left
 * to GeneralSettings.ApplyFromViewModel.
 */
using System.Windows.Media;

namespace EGBase
{
    /// <summary>
    /// 设置界面的视图模型，继承自 PropertyChangeNotifier
    /// </summary>
    public class SettingsViewModel : PropertyChangeNotifier
    {
        // 私有字段
        private double _gapTolerance;
        private Color _polyColor;
        private double _polyWidth;
        private string _layerName;
        private bool _isAutoTolerance;

        /// <summary>
        /// These derived flags have private setters and raise PropertyChanged when they flip.
        /// </summary>
        private bool _hasChanges;
        private bool _isDifferentFromDefault;

        // 属性 - 映射到设置类的相应属性
        public double GapTolerance
        {
            get => _gapTolerance;
            set
            {
                // The recheck runs only when SetProperty reports a change, so assigning the same
                // value leaves both flags as they were.
                if (SetProperty(ref _gapTolerance, value))
                    CheckForChanges();
            }
        }

        public Color PolyColor
        {
            get => _polyColor;
            set
            {
                if (SetProperty(ref _polyColor, value))
                    CheckForChanges();
            }
        }

        public double PolyWidth
        {
            get => _polyWidth;
            set
            {
                if (SetProperty(ref _polyWidth, value))
                    CheckForChanges();
            }
        }

        public string LayerName
        {
            get => _layerName;
            set
            {
                if (SetProperty(ref _layerName, value))
                    CheckForChanges();
            }
        }

        public bool IsAutoTolerance
        {
            get => _isAutoTolerance;
            set
            {
                if (SetProperty(ref _isAutoTolerance, value))
                    CheckForChanges();
            }
        }

        // UI 状态属性
        public bool HasChanges
        {
            get => _hasChanges;
            private set => SetProperty(ref _hasChanges, value);
        }

        public bool IsDifferentFromDefault
        {
            get => _isDifferentFromDefault;
            private set => SetProperty(ref _isDifferentFromDefault, value);
        }

        // 检查属性值是否有变化
        private void CheckForChanges()
        {
            var settings = GeneralSettings.Instance;
            // Example: with the shared GapTolerance at 0.1, setting 0.2 here makes HasChanges
            // true, and setting 0.1 again makes it false if the other four values match.
            HasChanges =
                GapTolerance != settings.GapTolerance ||
                PolyColor != settings.PolyColor ||
                PolyWidth != settings.PolyWidth ||
                LayerName != settings.LayerName ||
                IsAutoTolerance != settings.IsAutoTolerance;

            // These are compared with the constants, not the shared instance, so a saved
            // non-default value keeps this true even when HasChanges is false.
            IsDifferentFromDefault =
                GapTolerance != GeneralSettings.DefaultGapTolerance ||
                PolyColor != GeneralSettings.DefaultPolyColor ||
                PolyWidth != GeneralSettings.DefaultPolyWidth ||
                LayerName != GeneralSettings.DefaultLayerName ||
                IsAutoTolerance != GeneralSettings.DefaultTolSetting;
        }

        // 恢复默认设置（仅在视图模型中）
        public void ResetToDefaults()
        {
            // The shared settings are not touched, so if they hold non-default values, HasChanges
            // becomes true.
            GapTolerance = GeneralSettings.DefaultGapTolerance;
            PolyColor = GeneralSettings.DefaultPolyColor;
            PolyWidth = GeneralSettings.DefaultPolyWidth;
            LayerName = GeneralSettings.DefaultLayerName;
            IsAutoTolerance = GeneralSettings.DefaultTolSetting;
        }

        // 从设置类重新加载值
        public void ReloadFromCurrent()
        {
            var settings = GeneralSettings.Instance;
            GapTolerance = settings.GapTolerance;
            PolyColor = settings.PolyColor;
            PolyWidth = settings.PolyWidth;
            LayerName = settings.LayerName;
            IsAutoTolerance = settings.IsAutoTolerance;

            // This forces the flag off even when no setter changed a value and so no recheck ran.
            HasChanges = false; // 重置变化标志
        }
    }
}
