using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models.WelfareCheck;
using GalbeRio.Helpers;

namespace GalbeRio.Views.Common.WelfareCheck
{
    /// <summary>
    /// Looks up the welfare check the server holds for the signed-in employee during a shift and
    /// hands it to whoever listens on WelfareCheckReceivedEventHandler.
    /// </summary>
    public class WelfareCheckManager
    {
        private static WelfareCheckManager _instance;

        private readonly IEmployeeService _employeeService;

        /// <summary>
        /// Raised with the welfare check the employee has to answer.
        /// </summary>
        public EventHandler<WelfareCheckNotification> WelfareCheckReceivedEventHandler;

        public static WelfareCheckManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WelfareCheckManager();
            }

            return _instance;
        }

        public WelfareCheckManager()
        {
            _employeeService = DependencyService.Get<IEmployeeService>();
        }

        /// <summary>
        /// A welfare-check push asks with isFromAppStart false and is always looked up; a start or
        /// resume asks with true and is looked up only while a push has left HasNewWelfareCheck
        /// set. Only a Success answer is handed on; failures are dropped.
        /// </summary>
        public async Task GetDetails(bool isFromAppStart)
        {
            if (isFromAppStart && !UserDefaultsManager.HasNewWelfareCheck)
            {
                return;
            }

            try
            {
                var welfareCheckNotification = await _employeeService.GetWelfareCheckDetails(UserDefaultsManager.CurrentUserEmployeeId, UserDefaultsManager.CurrentUserCompanyId);
                if (welfareCheckNotification == null || welfareCheckNotification.Status != WelfareCheckStatusEnum.Success)
                {
                    return;
                }

                UserDefaultsManager.HasNewWelfareCheck = false;
                UserDefaultsManager.WelfareCheckMessage = welfareCheckNotification.Body;
                WelfareCheckReceivedEventHandler?.Invoke(this, welfareCheckNotification);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forgets the pending welfare check, as when the shift it belongs to has ended.
        /// </summary>
        public void ClearWelfareCheck()
        {
            UserDefaultsManager.HasNewWelfareCheck = false;
            UserDefaultsManager.WelfareCheckMessage = string.Empty;
        }
    }
}
