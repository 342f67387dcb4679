/*
 * Receives SevenZip coding progress; SetProgress ignores the reported sizes.
 */
namespace Nucleus
{
    using SevenZip;

    public class UpdateTracker : ICodeProgress
    {
        public SetInt OnProgress;

        public void SetProgress( long inSize, long outSize )
        {
        }
    }
}
