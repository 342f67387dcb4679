
/*
 * An event with a settable ID that is advanced by Update.
 */
namespace Nucleus
{
    public interface IEvent
    {
        string ID { get; set; }

        void Update();
    }
}
