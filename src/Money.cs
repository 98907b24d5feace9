/*
 * Holds amounts in three currencies; Add sums two values into a new object and More ranks them
 * with real above special above ingame.
 */
using UnityEngine;

[System.Serializable]
public class Money
{
		public int ingame;
		public int real;
		public int special;

		public Money ()
		{
		}

		public Money Add (Money money)
		{
				if (money == null) {
						// A null argument returns this same instance rather than a new one.
						return this;
				}
				Money newMoney = new Money {
						ingame = this.ingame + money.ingame,
						real = this.real + money.real,
						special = this.special + money.special
				};
				return newMoney;		
		}

		// 1 - real
		// 2 - special
		// 3 - ingame
		public bool More (Money money)
		{
				// For example, real 1 weighs 100000000000 and special 5 weighs 5000000, so one
				// real outranks five special.
				double first = this.real * 100000000000.0 + this.special * 1000000.0 + this.ingame;
				double second = money.real * 100000000000.0 + money.special * 1000000.0 + money.ingame;
				if (first > second)
						return true;
				return false;
		}

		public string ToString ()
		{
				return

						"Money[ " + "ingame=" + ingame + " " + "real=" + real + " " + "special=" + special + "]";
		}

}
