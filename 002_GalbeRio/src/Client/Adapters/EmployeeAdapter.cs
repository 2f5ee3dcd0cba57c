/*
 * Copies employee data into two flat client models. ZenUserInfo joins an EmployeeModel with an
 * email and uploaded photo bytes that are passed in separately. ScheduleEmployeeInfo is built from
 * loose id and name values. Both mappers keep no state and do no validation.
 */
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Adapters
{
    public static class EmployeeAdapter
    {
        /// <summary>
        /// Email comes from the email argument, not from the model. The photo array is stored as
        /// the same reference, so later changes to it show through.
        /// </summary>
        public static ZenUserInfo MapToUserInfo(EmployeeModel model, string email, byte[] uploadedProfilePhotoByteArray )
        {
            return new ZenUserInfo()
            {
                PersonId = model.PersonID,
                FirstName = model.FirstName,
                LastName = model.LastName,
                Gender = model.Gender,
                Email = email,
                Mobile = model.MobileNumer,
                UploadedProfilePhotoByteArray = uploadedProfilePhotoByteArray,
                ImageBaseName = model.DefaultImageBaseName
            };
        }

        /// <summary>
        /// A null subcontractorId stays null; this mapper does not turn zero into null.
        /// </summary>
        public static ScheduleEmployeeInfo Map(int employeeId, string firstName, string LastName, int? subcontractorId)
        {
            return new ScheduleEmployeeInfo()
            {
                EmployeeId = employeeId,
                FirstName = firstName,
                LastName = LastName,
                SubcontractorId = subcontractorId
            };

        }

    }

    public class ZenUserInfo
    {
        public int PersonId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ImageBaseName { get; set; }
        public string Gender { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public byte[] UploadedProfilePhotoByteArray { get; set; }
    }
}
