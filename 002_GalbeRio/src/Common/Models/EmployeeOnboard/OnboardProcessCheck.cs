using System;

namespace GalbeRio.Common.Models.EmployeeOnboard
{
    /// <summary>
    /// Whether the employee still has onboarding steps to finish.
    /// </summary>
    public class OnboardProcessCheck
    {
        public bool IsOnBoardingRequired { get; set; }
    }
}
