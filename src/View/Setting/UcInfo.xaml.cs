/*
 * Provides a settings pane that holds no behaviour of its own; constructing it only runs
 * InitializeComponent to build the element tree declared in the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Fenravik.Core.Models.Response;
using Newtonsoft.Json;
using System.Windows.Media.Animation;
using Fenravik.Core.Manager;
using System.Windows.Media.TextFormatting;
using ezmemo.Properties;
using ezmemo.Common;
using ezmemo.CustomView;
using ezmemo.Enums;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using ezmemo.Models;
using ezmemo.ViewModel;
using ezmemo.Helper;
using Fenravik.Core.Enums;
using System.Windows.Threading;

namespace ezmemo.View.Setting
{
    /// <summary>
    /// UcInfo.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UcInfo : UserControl
    {
        /// <summary>
        /// Sets no DataContext, so any bindings in the pane resolve against the one inherited from
        /// its host element.
        /// </summary>
        public UcInfo()
        {
            InitializeComponent();
        }
    }
}
