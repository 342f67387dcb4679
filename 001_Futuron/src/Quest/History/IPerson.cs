/*
 * Contract for a dialogue speaker, giving an ID, a display name and a face image path.
 */
namespace Futuron.Quest.History
{
	public interface IPerson
	{
		string ID { get; set; }
		string Name { get; set; }
		string FacePlace { get; set; }
	}
}
