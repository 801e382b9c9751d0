/*
 * Gives about one new state in ten a random starting bloat, skewed towards zero.
 */
using UnityEngine;

namespace Mosquitoes
{
	public class MosquitoState : NoHealthState
	{
		public float bloat;
		public MosquitoState(AbstractCreature creature) : base(creature)
		{
			if (Random.value < 0.1)
			{
				bloat = Random.value * Random.value;
			}
		}
	}
}
