/*
 * Bit flags for control inputs such as jump, attack, specials, walk, run and four directions, plus
 * an enum of character kinds.
 */
using System;

namespace Futuron
{
	[Flags]
	public enum ActionControlEnum
	{
		None = 99,
		Directional = 0,
		Jump = 1,
		Attack = 2,
		Special1 = 4,
		Special2 = 8,
		Walk = 16,
		Run = 32,
		Forward = 64,
		Left = 128,
		Right = 256,
		Backward = 512,
		Armed = 1024
	}

	public enum CharacterTypeEnum
	{
		None,
		Automatic,
		Npc,
		Enemy,
		Player
	}
}
