using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.FenbeLio;
using Chronos;

/////////////////////////////////////////////////////////////////
//How to create and use a database
/////////////////////////////////////////////////////////////////
//1) Create a new script which inherits Database<T> where T is
//   your definition
//2) In the definition class inherit DatabaseDefinition and use
//   database.CreateDefinion to add it to the list. Check out
//   LoadoutDatabase.cs for a good example
//3) Create a new class inheriting this one (see AthleteDatabase.cs)
//   for an example.
//4) Right click project folder, Create -> "Databases" -> <Database>
//   where <Database> is the class derived from this one
//5) Create your definitions. Populate with data
//6) From code, use GetDefinition and GetDefinitionByIndex to
//   to return the definition based on database id or list index
//7) Always check for null after using GetDefinition and GetDefinitionByIndex
/////////////////////////////////////////////////////////////////
//Database - base class
//A database holds a list of things of type T (where T is the 
//definition we are holding e.g. AthleteDefinition, PlayDefinition
/////////////////////////////////////////////////////////////////
public abstract class Database<T> : ScriptableObject, IEnumerable<T> where T : DatabaseDefinition, new()
{
	#region Serialized Fields
	[SerializeField]
	protected List<T> m_definitions = null;
	#endregion Serialized Fields

	#region Constructors
	public Database()
	{
		m_definitions = new List<T>();
	}
	#endregion Constructors

	#region IEnumerable
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return m_definitions.GetEnumerator();
	}
	#endregion IEnumerable

	#region Properties
	/// <summary>
	/// How many definitions are in the database
	/// </summary>
	/// <value>
	/// The count.
	/// </value>
	public int Count
	{
		get
		{
			return m_definitions.Count;
		}
	}
	#endregion Properties

	#region Methods

	/// <summary>
	/// Used to retreive a definition based on the databse index
	/// </summary>
	/// <param name="index">index of database</param>
	/// <returns>definition at index if index is valid, null if not</returns>
	public T GetDefinitionByIndex(int index)
	{
		if (index >= 0 && index < Count)
		{
			return m_definitions[index];
		}
		return null;
	}

	/// <summary>
	/// Used to retreive a definition based on the original full dump of
	/// the databse. Use this to get your definition.
	/// Will return null if ID can't be found
	/// </summary>
	/// <param name="id">id of definition defined in original database (from full dump)</param>
	/// <returns>
	/// definition with id, if found. Otherwise null
	/// </returns>
	public T GetDefinition(int id)
	{
		for (int i = 0; i < m_definitions.Count; ++i)
		{
			T definition = m_definitions[i] as T;
			if (definition != null && definition.Id == id)
			{
				return m_definitions[i];
			}
		}
		return null;
	}

    /// <summary>
    /// Returns the definition with the given id if found, otherwise null
    /// </summary>
    /// <param name="id">Integer ID to search for</param>
    /// <returns>Instance of a class inheriting from DatabaseDefintion, or null</returns>
    public T this[int id]
    {
        get
        {
            return GetDefinition(id);
        }
    }
	/// <summary>
	/// Create (or update) a definition in the database
	/// </summary>
	/// <param name="definitionDict">The definition dictionary loaded from the database</param>
	/// <param name="id">The id of the definition</param>
	public void CreateDefinition(IDictionary<string, object> definitionDict, int id)
	{
		T definition = GetDefinition(id);
		if (definition == null)
		{
			definition = new T();
			m_definitions.Add(definition);
		}

		definition.DeserialiseFromDictionary(definitionDict);
	}

    public IEnumerator<T> GetEnumerator()
    {
        return m_definitions.GetEnumerator();
    }
    #endregion Methods
}

///////////////////////////////////////////////////////////////
//DatabaseDefinition - interface for generic T in Database<>
///////////////////////////////////////////////////////////////
[Serializable]
public abstract class DatabaseDefinition
{
	#region Serialized Fields
	[SerializeField]
    protected int m_id;
	#endregion Serialized Fields

	#region Constructors
	protected DatabaseDefinition()
	{
		
	}
	#endregion Constructors

	#region Properties
	public int Id
	{
		get { return m_id; }
	}
	#endregion Properties

	#region Methods
	/// <summary>
	/// Populate an instance of the database definition using a dictionary
	/// </summary>
	/// <param name="dict"></param>
	public abstract void DeserialiseFromDictionary(IDictionary<string, object> dict);
	#endregion Methods
}
