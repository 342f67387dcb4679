/*
 * Internal contract that reports two types: a key type and a value type.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace Nucleus
{
	internal interface IDictionaryAdapter
	{
		Type GetKeyType();
		Type GetValueType();
	}
}
