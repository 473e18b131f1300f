/*
 * Event data carrying a life amount, fixed at construction.
 */
using System;

public class RegenerationEventArg : EventArgs
{
	public RegenerationEventArg(int lifeAmount)
	{		
		this.lifeAmount = lifeAmount;
	}
	public readonly int lifeAmount;
}
