/*
 * Identifies each named character actor, with one enum member per character in the cast.
 */
namespace Futuron
{
	public enum CharacterActorEnum
	{
		Ebano,
		Otto,
		Juliane,
		Ed,
		Lucas,
		Mecanic,
		SacerdoteSamio,
		ReiCorvo,
		Matriarca,
		CorvoVigia,
		RoboAssassino,
		Mecha,
		Deise,
		Mide,
		Lucio,
		Ana,
		Paul,
		Pedro,
		Karen,
		Bia,
		Afonso,
		H4DES,
	}
}
