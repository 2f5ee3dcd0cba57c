/*
 * Holds the password and the reason given to override a skill mismatch.
 */
namespace GalbeRio.Client.Models
{
    public class SkillNotMatchOverrideViewResponse
    {
        public string Password { get; set; }
        public string Reason { get; set; }
    }
}
