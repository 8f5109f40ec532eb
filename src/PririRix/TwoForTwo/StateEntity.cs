/*
 * Pairs a State with an optional string dictionary; the one-argument constructor leaves the
 * dictionary null.
 */
using System.Collections.Generic;

namespace PririRix.TwoForTwo
{
	public struct StateEntity {
		public State state;
		public Dictionary<string, string> data;

		public StateEntity (State state) {
			this.state = state;
			this.data = null;
		}

		public StateEntity (State state, Dictionary<string, string> data) {
			this.state = state;
			this.data = data;
		}
	}
}
