using System;
using UnityEngine;
using MelriLor;

[Serializable]
public struct Name
{
    public string FirstName;
    public string LastName;
    public string Suffix;

    public Name(string first, string last)
    {
        FirstName = first;
        LastName = last;
        Suffix = string.Empty;
    }

    public Name(string first, string last, string suffix)
    {
        FirstName = first;
        LastName = last;
        Suffix = suffix;
    }

    /// <summary>
    /// Returns "FirstName LastName Suffix" if suffix not empty
    /// Returns "FirstName LastName" if suffix is empty
    /// </summary>
    public string FullName
    {
        get
        {
            if (string.IsNullOrEmpty(Suffix))
            {
                return string.Format("{0} {1}", FirstName, LastName);
            }
            else
            {
                return string.Format("{0} {1} {2}", FirstName, LastName, Suffix);
            }
        }
    }

    /// <summary>
    /// Returns "FirstName Suffix" if suffix not empty
    /// Returns "FirstName" if suffix is empty
    /// </summary>
    public string FirstNameAndSuffix
    {
        get
        {
            if (string.IsNullOrEmpty(Suffix))
            {
                return FirstName;
            }
            else
            {
                return string.Format("{0} {1}", FirstName, Suffix);
            }
        }
    }

    /// <summary>
    /// Returns "LastName Suffix" if suffix not empty
    /// Returns "LastName" if suffix is empty
    /// </summary>
    public string LastNameAndSuffix
    {
        get
        {
            if (string.IsNullOrEmpty(Suffix))
            {
                return LastName;
            }
            else
            {
                return string.Format("{0} {1}", LastName, Suffix);
            }
        }
    }
}
