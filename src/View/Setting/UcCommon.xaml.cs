/*
 * Provides a settings pane whose constructor only builds the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ezmemo.ViewModel;

namespace ezmemo.View.Setting
{
    /// <summary>
    /// UcCommon.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UcCommon : UserControl
    {
        public UcCommon()
        {
            InitializeComponent();
        }
    }
}
