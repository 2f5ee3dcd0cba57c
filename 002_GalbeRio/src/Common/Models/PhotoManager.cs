/*
 * Holds one settable name, which the constructor stores exactly as given.
 */
namespace GalbeRio.Common.Models
{
    public class PhotoManager
    {
        public string Name { get; set; }
        public PhotoManager(string  name)
        {
            Name = name;
        }
    }
}
