/*
 * Pairs a name with a flag that records whether it was tapped.
 */
namespace GalbeRio.Common.Models.BroadcastMessage
{
    public class HyperText
    {
        public string Name { get; set; }

        public bool Istapped { get; set; }
    }
}
