/*
 * A serializable character record holding a name, id, unlock flag and purchase price, written to
 * and read from the binary character file.
 */
using System;

[Serializable]
public class CharacterInfoSerialisable {
	public string Name;
	public int Id;
	public bool IsUnlocked;
	public int PurchacePrice = 10;

    /// <summary>
    /// Copies every field from oldChar; with null the defaults stay: Name null, Id 0, locked, price
    /// 10.
    /// </summary>
    public CharacterInfoSerialisable(CharacterInfoSerialisable oldChar = null)
    {
        if (oldChar != null)
        {
            this.Name = oldChar.Name;
            this.Id = oldChar.Id;
            this.IsUnlocked = oldChar.IsUnlocked;
            this.PurchacePrice = oldChar.PurchacePrice;
        }
    }

}
