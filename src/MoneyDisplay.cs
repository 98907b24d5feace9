/*
 * Polls the account balance every checkDelay seconds and shows its real and ingame amounts in two
 * optional text fields. Start runs the first Check, and IECheck waits, clears its handle and calls
 * Check, which starts the next wait. OnDestroy stops a pending wait.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MoneyDisplay : TouchObject
{
		
		const float checkDelay = 1.0f;
		public Text textReal;
		public Text textIngame;

		Money money;

		void Start ()
		{
				Check ();
		}

		void OnDestroy ()
		{
				if (ieCheck != null)
						StopCoroutine (ieCheck);
		}
	
		void Check ()
		{
				Money newMoney = ACCOUNT.GetMoney ();
				// Redraws when the reference changes, when the balance is null, or when ingame or
				// real changes; special is never displayed.
				if (money != newMoney || newMoney == null || (money != null && (money.ingame != newMoney.ingame || money.real != newMoney.real))) {
						money = newMoney;
						Redraw ();
				}
		
				if (ieCheck == null) {
						ieCheck = IECheck ();
						StartCoroutine (ieCheck);
				}
		}
	
		IEnumerator ieCheck;

		IEnumerator IECheck ()
		{
				yield return new WaitForSeconds (checkDelay);
				ieCheck = null;
				Check ();
		}

		void Redraw ()
		{
				string sReal = money != null && money.real > 0 ? money.real.ToString () : "нет";
				string sIngame = money != null ? money.ingame.ToString () : "0";
				if (textReal != null)
						textReal.text = sReal;
				if (textIngame != null)
						textIngame.text = sIngame;
		}

}
