/*
 * Identifies an asset by a string ID plus a letter variant, with value equality and an "ID_number"
 * text form. == settles null operands before deferring to Equals, which compares ID and Variant.
 * GetHashCode and AssetIDComparer both go through Serialise, so equal IDs hash alike. Deserialise
 * reads that text form back.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AssetID
{
    // Variant is a number that represents some variant of the asset (ie different colorway, mesh) 
    public enum Version
    {
        None = 0,
        a,
        b,
        c,
        s,
        Max,
    }    

    public  string  ID;
    public  Version Variant;

    public AssetID()
    {
        ID      = "INVALID";
        Variant = Version.None;
    }

    public AssetID(string assetID)
    {
        ID      = assetID;
        Variant = Version.None;
    }

    public AssetID(AssetID other)
    {
        ID      = other.ID;
        Variant = other.Variant;
    }

    public AssetID(string assetID, Version assetVariant)
    {
        ID      = assetID;
        Variant = assetVariant;
    }

    static public bool operator==(AssetID lhs, AssetID rhs)
    {
        if (ReferenceEquals(lhs, null))
        {
            if (ReferenceEquals(rhs, null))
                return true;

            return false;
        }

        if (ReferenceEquals(rhs, null))
        {
            if (ReferenceEquals(lhs, null))
                return true;

            return false;
        }

        return lhs.Equals( rhs );
    }

    static public bool operator!=(AssetID lhs, AssetID rhs)
    {
        return !(lhs == rhs);
    }

    public override bool Equals( object obj )
    {
        // obj must be a non-null AssetID, since the cast and the field reads assume it.
        AssetID anotherAssetID = (AssetID)obj;
        return ID == anotherAssetID.ID && Variant == anotherAssetID.Variant;
    }


    public override int GetHashCode()
    {
        return Serialise().GetHashCode();
    }


    public override string ToString()
    {
        // The variant is written as its number: ("arena", Version.b) gives "arena_2", since None
        // is 0 and a is 1.
        return string.Format( "{0}_{1}", ID, (int)Variant );
    }


    public string Serialise()
    {
        return this.ToString();
    }


    public void Deserialise( string serialised )
    {
        // Input must split into exactly two parts. "arena_2" gives ID "arena" and Variant b. An ID
        // containing its own '_', such as "my_arena_1", splits into three parts and only logs a
        // warning, leaving the fields unchanged.
        string[]  split = serialised.Split( '_' );
        if (split.Length != 2)
        {
            Logger.LogWarning("Failed to deserialise an AssetID, string input was " + serialised);
            return;
        }

        ID          = split[0];
        int variant = int.Parse( split[1] );
        Variant     = (Version)variant;
    }

    static public AssetID   Invalid = new AssetID();
};

class AssetIDComparer : IEqualityComparer<AssetID>
{
    public bool Equals(AssetID ID1, AssetID ID2)
    {
        // Comparing serialised strings matches Equals, because the text joins both ID and variant
        // number.
        return ID1.Serialise() == ID2.Serialise();
    }

    public int GetHashCode(AssetID ID)
    {
        return ID.GetHashCode();
    }
}
