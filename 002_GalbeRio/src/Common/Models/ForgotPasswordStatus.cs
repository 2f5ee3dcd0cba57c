/*
 * Forgot-password outcomes, numbered zero to four in declaration order.
 */
namespace GalbeRio.Common.Models
{
    public enum ForgotPasswordStatus
    {
        EmailDoesNotExist,
        EmailConfirmation,
        EmailResetPassword,
        StandardLoginAccessNotAllowed,
        NoEmailProvided
    }
}
