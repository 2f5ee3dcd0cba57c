/*
 * Throttles periodic background requests. Each SliderBackgroundProcess kind has a fixed interval
 * in seconds and its own last-request time. IsRequestNeeded answers whether a request is due and,
 * if it is, records the current time through SetLastRequestDateToNow, so asking also claims the
 * slot. The times are stored on the instance, so separate instances throttle independently.
 */
using System;
namespace GalbeRio.UtilityClass
{
    public class SliderBackgroundProcessUtility
    {
        public static readonly double PATROL_STATUS_REQUEST_SECONDS_INTERVAL = 60; // 1 Min intervals
        public static readonly double TIMECLOCK_STATUS_REQUEST_SECONDS_INTERVAL = 30; // 30 Sec intervals
        public static readonly double FRESHCHAT_BADGE_REQUEST_SECONDS_INTERVAL = 30; // 30 Sec intervals
        public static readonly double POLICY_DOCUMENT_BADGE_REQUEST_SECONDS_INTERVAL = 120; // 2 Min intervals
        public static readonly double WAGE_ADVANCEMENT_DETAIL_REQUEST_SECONDS_INTERVAL = 30; // 30 Sec intervals
        public static readonly double ONBOARDING_REQUEST_SECONDS_INTERVAL = 120; // 2 Min intervals

        /// <summary>
        /// One last-request time per process kind. Null means the kind has never been requested,
        /// which makes its next check due.
        /// </summary>
        DateTime? _patrolStatusLastRequestDateTime;
        DateTime? _timeClockStatusLastRequestDateTime;
        DateTime? _freshChatLastRequestDateTime;
        DateTime? _policyDocumentLastRequestDateTime;
        DateTime? _wageAdvancementDetailLastRequestDateTime;
        DateTime? _onBoardingDetailLastRequestDateTime;
        public SliderBackgroundProcessUtility()
        {
        }

        /// <summary>
        /// The first call for a kind returns true and stamps the time. Later calls compare elapsed
        /// seconds with the interval. For example, TimeClock has an interval of 30 and a stamp of
        /// 10:00:00. A check at 10:00:20 gives 20 &lt; 30, so it returns false and the stamp stays.
        /// At 10:00:30, 30 &gt;= 30 gives true and the stamp moves to 10:00:30. A kind not listed
        /// returns false.
        /// </summary>
        public bool IsRequestNeeded(SliderBackgroundProcess sliderBackgroundProcess)
        {
            // Starts as true, so an exception inside the try returns true and the request goes
            // ahead.
            var requestNeeded = true;
            try
            {
                DateTime? lastRequestedDateTime;
                double timeIntervalSeconds;
                switch (sliderBackgroundProcess)
                {
                    case SliderBackgroundProcess.Patrols:
                        {
                            lastRequestedDateTime = _patrolStatusLastRequestDateTime;
                            timeIntervalSeconds = PATROL_STATUS_REQUEST_SECONDS_INTERVAL;
                        }
                        break;
                    case SliderBackgroundProcess.TimeClock:
                        {
                            lastRequestedDateTime = _timeClockStatusLastRequestDateTime;
                            timeIntervalSeconds = TIMECLOCK_STATUS_REQUEST_SECONDS_INTERVAL;
                        }
                        break;
                    case SliderBackgroundProcess.FreshChat:
                        {
                            lastRequestedDateTime = _freshChatLastRequestDateTime;
                            timeIntervalSeconds = FRESHCHAT_BADGE_REQUEST_SECONDS_INTERVAL;
                        }
                        break;
                    case SliderBackgroundProcess.PolicyDocument:
                        {
                            lastRequestedDateTime = _policyDocumentLastRequestDateTime;
                            timeIntervalSeconds = POLICY_DOCUMENT_BADGE_REQUEST_SECONDS_INTERVAL;
                        }
                        break;
                    case SliderBackgroundProcess.WageAdvancement:
                        {
                            lastRequestedDateTime = _wageAdvancementDetailLastRequestDateTime;
                            timeIntervalSeconds = WAGE_ADVANCEMENT_DETAIL_REQUEST_SECONDS_INTERVAL;
                        }
                        break;
                    case SliderBackgroundProcess.OnBoarding:
                        {
                            lastRequestedDateTime = _onBoardingDetailLastRequestDateTime;
                            timeIntervalSeconds = ONBOARDING_REQUEST_SECONDS_INTERVAL;
                        }
                        break;
                    default:
                        {
                            return false;
                        }
                }
                if (!lastRequestedDateTime.HasValue)
                {
                    SetLastRequestDateToNow(sliderBackgroundProcess);
                    return requestNeeded;
                }
                // Uses local DateTime.Now, so moving the device clock shifts the elapsed time. A
                // clock moved back gives a negative value, and no request is due until the clock
                // passes the stamp plus the interval.
                var elapsedSeconds = (DateTime.Now - lastRequestedDateTime.Value).TotalSeconds;

                requestNeeded = elapsedSeconds >= timeIntervalSeconds;
                if (requestNeeded)
                {
                    SetLastRequestDateToNow(sliderBackgroundProcess);
                }
            }
            catch (Exception) { }
            return requestNeeded;
        }
        /// <summary>
        /// Stamps only the field for the given kind. A kind not listed changes nothing.
        /// </summary>
        void SetLastRequestDateToNow(SliderBackgroundProcess sliderBackgroundProcess)
        {
            switch (sliderBackgroundProcess)
            {
                case SliderBackgroundProcess.Patrols:
                    {
                        _patrolStatusLastRequestDateTime = DateTime.Now;
                    }
                    break;
                case SliderBackgroundProcess.TimeClock:
                    {
                        _timeClockStatusLastRequestDateTime = DateTime.Now;
                    }
                    break;
                case SliderBackgroundProcess.FreshChat:
                    {
                        _freshChatLastRequestDateTime = DateTime.Now;
                    }
                    break;
                case SliderBackgroundProcess.PolicyDocument:
                    {
                        _policyDocumentLastRequestDateTime = DateTime.Now;
                    }
                    break;
                case SliderBackgroundProcess.WageAdvancement:
                    {
                        _wageAdvancementDetailLastRequestDateTime = DateTime.Now;
                    }
                    break;
                case SliderBackgroundProcess.OnBoarding:
                    {
                        _onBoardingDetailLastRequestDateTime = DateTime.Now;
                    }
                    break;
            }
        }
    }
}
