/*
 * Serializable order record with an id, a status and a whenShouldDie time that starts at
 * DateTime.MinValue.
 */
using System;
using UnityEngine;

[Serializable]
public class OrderData
{
	public string orderId;
	public OrderStatus status;
	public DateTime whenShouldDie;

	public OrderData ()
	{
		whenShouldDie = DateTime.MinValue;
	}
}
