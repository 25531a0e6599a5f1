/*
 * Backs an update prompt that shows the current and latest versions with release notes. Update
 * starts the installer elevated and waits for a global named mutex to appear and then disappear.
 * It then checks the installer's exit state and routes every failure to UpdateFail, which shows a
 * failure message for three seconds; a successful update raises EventClose. Next stores the next
 * reminder date and raises EventClose so the view can close.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ezmemo.Main;
using ezmemo.Models;
using ezmemo.Properties;
using Fenravik.Core.Models.Response;
using ezmemo.Helper;

namespace ezmemo.ViewModel
{
    public class AlertUpdateViewModel: ObservableObject
    {
        #region Property
        private string versionCurrent;
        public string VersionCurrent
        {
            get => versionCurrent;
            set => SetProperty(ref versionCurrent, value);
        }

        private string versionRecent;
        public string VersionRecent
        {
            get => versionRecent;
            set => SetProperty(ref versionRecent, value);
        }

        private string updateDetail;
        public string UpdateDetail
        {
            get => updateDetail;
            set => SetProperty(ref updateDetail, value);
        }

        private bool next1Week;
        public bool Next1Week
        {
            get => next1Week;
            set => SetProperty(ref next1Week, value);
        }

        private bool isLoading = false;
        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        private string loadingInstallMessage;
        public string LoadingInstallMessage
        {
            get => loadingInstallMessage;
            set => SetProperty(ref loadingInstallMessage, value);
        }

        public event EventHandler EventClose;
        #endregion

        #region Constructor
        public AlertUpdateViewModel(string versionCurrent, ResponseGetUpdatorModel recentUpdatorInfo)
        {
            this.UpdateCommand = new RelayCommand(Update);
            this.NextCommand = new RelayCommand(Next);

            VersionCurrent = versionCurrent;
            VersionRecent = recentUpdatorInfo.Latest_version;
            // Reads the release notes keyed by the exact current culture name, such as en-US.
            UpdateDetail = recentUpdatorInfo.Release_info[CultureInfo.CurrentCulture.Name].Release_content;
        }

        /// <summary>
        /// Stores an absolute UTC time rather than a day count: calling it with 7 at 10:00 UTC sets
        /// the next display to 10:00 UTC seven days later, saved through RemindFlagHelper.
        /// </summary>
        private void UpdateLater(int days)
        {
            var remindFlag = RemindFlagHelper.GetRemindFlag();
            remindFlag.NextDisplayDate_ManualUpdate = DateTime.UtcNow.AddDays(days);
            RemindFlagHelper.SaveRemindFlag(remindFlag);
        }
        #endregion

        #region Command

        public ICommand UpdateCommand { get; }
        private async void Update()
        {
            LoadingInstallMessage = ezmemo.Properties.Resources.Update_Starting;
            IsLoading = true;
            await Task.Delay(300);

            try
            {
                // UseShellExecute is needed for the runas verb, which asks Windows to start the
                // installer elevated; the arguments become, for example, /include /lang en-US.
                var process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = Fenravik.Core.Utils.LocalPaths.RecentUpdateExePath,
                        Arguments = "/include /lang " + CultureInfo.CurrentCulture.Name,
                        Verb = "runas",
                        UseShellExecute = true
                    }
                };

                bool isStarted = process.Start();
                if (isStarted)
                {
                    // 뮤텍스가 생성될 때까지 대기 ----------------
                    const string mutexName = "Global\\ezmemoInstaller";
                    // The Global\ prefix places the mutex in the machine-wide namespace, so it is
                    // visible across sessions; a false result means it did not appear within the
                    // 10_000 limit passed in.
                    bool mutexCreated = await MutexHelper.WaitForMutexToExist(mutexName, 10_000);

                    if (!mutexCreated)
                    {
                        // 뮤텍스 생성 확인 실패 → 오류 처리
                        UpdateFail();
                        return;
                    }

                    // 뮤텍스가 존재하는 동안 대기 ----------------
                    while (MutexHelper.MutexExists(mutexName))
                    {
                        // Awaiting the delay between polls leaves the caller's thread free while
                        // the installer holds the mutex.
                        await Task.Delay(300);
                    }

                    // 업데이트 확인
                    // 업데이트된 경우 -> 프로세스가 종료됨 -> 자동으로 종료
                    // 업데이트 되지 않은 경우 -> 프로세스가 종료되지 않음.
                    if (process.HasExited == false)
                    {
                        UpdateFail();
                        return;
                    }

                    // 프로세스가 뮤텍스보다 늦게 종료될 수 있음
                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        UpdateFail();
                        return;
                    }

                    EventClose?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == 1223)
            {
                // Both catches report failure, so any exception from starting or monitoring the
                // installer, including one after an await, ends in UpdateFail instead of escaping
                // this async void method.
                UpdateFail();
            }
            catch
            {
                UpdateFail();
            }

        }

        public ICommand NextCommand { get; }
        private void Next()
        {
            // A checked Next1Week gives 7 days, otherwise 1; the date is saved before EventClose
            // fires.
            UpdateLater(this.Next1Week ? 7 : 1);
            EventClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Async void, so callers continue at once, while the overlay shows Update_Failed for 3000
        /// ms before IsLoading turns false.
        /// </summary>
        private async void UpdateFail()
        {
            LoadingInstallMessage = ezmemo.Properties.Resources.Update_Failed;
            await Task.Delay(3000);

            IsLoading = false;
        }
        #endregion

        #region Notify
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Returns false and raises nothing when Equals reports no change, so setting IsLoading to
        /// true twice notifies only once.
        /// </summary>
        protected new bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }
}
