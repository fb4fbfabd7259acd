// Stand-in for the app store's billing plug-in (in-app purchases): the game asks it to buy a product
// by id or to restore earlier purchases, and the store answers later through a callback (on the next
// frame, from a coroutine run on the asking component), never inside the call. Nothing is charged:
// every purchase answers unpaid and a restore finds nothing, unless a test itself has called
// SetPaid for that product id. No setting, environment variable or player command can make it paid.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Store
{
	public static class Billing
	{
		// Product ids a test has marked as paid (and so owned, for a restore).
		private static readonly List<string> _paidProducts = new List<string>();

		/// <summary>For tests only: from now on a purchase of this product answers paid, and a restore lists it.</summary>
		public static void SetPaid(string productId)
		{
			if (!_paidProducts.Contains(productId))
			{
				_paidProducts.Add(productId);
			}
		}

		/// <summary>For tests only: forget every paid product, so all answers are unpaid again.</summary>
		public static void Reset()
		{
			_paidProducts.Clear();
		}

		/// <summary>
		/// Asks the store to buy one product. onAnswer(productId, paid) is called on a later frame,
		/// through a coroutine on host (the asking component).
		/// </summary>
		public static void Purchase(MonoBehaviour host, string productId, Action<string, bool> onAnswer)
		{
			bool paid = _paidProducts.Contains(productId);
			Debug.Log("[Store] purchase asked: " + productId);
			host.StartCoroutine(answerPurchase(productId, paid, onAnswer));
		}

		/// <summary>
		/// Asks the store for the products bought earlier. onAnswer(productIds) is called on a later
		/// frame with the list, empty when there is nothing to restore.
		/// </summary>
		public static void Restore(MonoBehaviour host, Action<List<string>> onAnswer)
		{
			List<string> owned = new List<string>(_paidProducts);
			Debug.Log("[Store] restore asked");
			host.StartCoroutine(answerRestore(owned, onAnswer));
		}

		private static IEnumerator answerPurchase(string productId, bool paid, Action<string, bool> onAnswer)
		{
			yield return null;
			Debug.Log("[Store] purchase answer: " + productId + (paid ? " paid" : " unpaid"));
			onAnswer(productId, paid);
		}

		private static IEnumerator answerRestore(List<string> owned, Action<List<string>> onAnswer)
		{
			yield return null;
			Debug.Log("[Store] restore answer: " + owned.Count + " product(s)");
			onAnswer(owned);
		}
	}
}
