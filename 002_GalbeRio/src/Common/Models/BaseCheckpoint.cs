/*
 * Abstract checkpoint base: subclasses supply Id and Name, and this class holds the checkpoint
 * mode string.
 */
namespace GalbeRio.Common.Models
{
    public abstract class BaseCheckpoint
    {
        public abstract int Id { get; set; }

        public abstract string Name { get; set; }

        public string CheckpointMode { get; set; }
    }
}
