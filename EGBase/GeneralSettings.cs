/*
 * Holds the one shared set of outline settings for the process, starting at the default constants
 * and raising a notice for each property whose value actually changes. Callers edit a
 * SettingsViewModel copy made by CreateViewModel and write it back through ApplyFromViewModel,
 * which goes through SetBoundaryParameters. The view model compares its values against this
 * instance and against the default constants.
 */
using System.Windows.Media;

namespace EGBase
{
    public class GeneralSettings : PropertyChangeNotifier
    {
        // 静态默认值定义
        public const double DefaultGapTolerance = 0.1;
        public static readonly Color DefaultPolyColor = Colors.Red;
        public const double DefaultPolyWidth = 0.01;
        public const string DefaultLayerName = "GarneRex";
        public const bool DefaultTolSetting = true;

        // 支持属性通知的字段
        private double _gapTolerance;
        private Color _polyColor;
        private double _polyWidth;
        private string _layerName;
        private bool _isAutoTolerance;

        // 单例实例
        private static readonly GeneralSettings _instance = new GeneralSettings();

        /// <summary>
        /// The static initialiser runs the private constructor once, so every caller gets the same
        /// object.
        /// </summary>
        public static GeneralSettings Instance => _instance;

        // 私有构造函数
        private GeneralSettings()
        {
            _gapTolerance = DefaultGapTolerance;
            _polyColor = DefaultPolyColor;
            _polyWidth = DefaultPolyWidth;
            _layerName = DefaultLayerName;
            _isAutoTolerance = DefaultTolSetting;
        }

        // 属性
        public double GapTolerance
        {
            get => _gapTolerance;
            set => SetProperty(ref _gapTolerance, value);
        }

        public Color PolyColor
        {
            get => _polyColor;
            set => SetProperty(ref _polyColor, value);
        }

        public double PolyWidth
        {
            get => _polyWidth;
            set => SetProperty(ref _polyWidth, value);
        }

        public string LayerName
        {
            get => _layerName;
            set => SetProperty(ref _layerName, value);
        }

        public bool IsAutoTolerance
        {
            get => _isAutoTolerance;
            set => SetProperty(ref _isAutoTolerance, value);
        }

        // 方法
        public void ResetToDefaults()
        {
            // Each assignment goes through its setter, so a notice is raised only for properties
            // that were not already at their default.
            GapTolerance = DefaultGapTolerance;
            PolyColor = DefaultPolyColor;
            PolyWidth = DefaultPolyWidth;
            LayerName = DefaultLayerName;
            IsAutoTolerance = DefaultTolSetting;
        }

        public void SetBoundaryParameters(double gapTolerance, Color polyColor,
                                        double polyWidth, string layerName, bool isAutoTol)
        {
            // Properties are assigned one by one, so listeners get a separate notice per changed
            // value and can see a mix of old and new values between them.
            GapTolerance = gapTolerance;
            PolyColor = polyColor;
            PolyWidth = polyWidth;
            LayerName = layerName;
            IsAutoTolerance = isAutoTol;
        }

        // 辅助方法：创建属性副本用于 ViewModel
        public SettingsViewModel CreateViewModel()
        {
            // The initialiser runs the view model's setters, and each one rechecks against this
            // instance, so once the copy is complete its HasChanges is false.
            return new SettingsViewModel
            {
                GapTolerance = this.GapTolerance,
                PolyColor = this.PolyColor,
                PolyWidth = this.PolyWidth,
                LayerName = this.LayerName,
                IsAutoTolerance = this.IsAutoTolerance
            };
        }

        // 辅助方法：从 ViewModel 应用设置
        public void ApplyFromViewModel(SettingsViewModel viewModel)
        {
            // A null view model is ignored and the settings stay as they were.
            if (viewModel != null)
            {
                SetBoundaryParameters(
                    viewModel.GapTolerance,
                    viewModel.PolyColor,
                    viewModel.PolyWidth,
                    viewModel.LayerName,
                    viewModel.IsAutoTolerance
                );
            }
        }
    }
}
