using System;

// Prices and gem amounts, set in the inspector on GlobalManager.
[Serializable]
public class Economy
{
	// Gems given by each gem pack bought in the shop.
	public int pack1;
	public int pack2;
	public int pack3;

	// Levels below this number get moves for free.
	public int freeUpTo;

	public int boosterPrice;
	public int egpPrice;
	public int spinPrice;
}
