/*
 * Extends Database<T> with persistence to a binary file at Path: Save writes the version and then
 * the definition list, and both load methods read them back in that order. LoadVersion reads the
 * file whenever it exists, while Load reads only when a version is known and no definitions are
 * held. LoadFromData builds definitions from a parsed dictionary, then saves them with the version
 * it found.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public abstract class SerializableDatabase<T> : Database<T> where T : DatabaseDefinition, new() 
{
	#region [Properties]
	public abstract string DataKey { get; }
	public abstract string Path { get; }

	public int									Version		{ get { return m_databaseVersion; } }
	#endregion

	#region [Interface Methods / Overrides]

	public void Save( int version )
	{
		m_databaseVersion = version;

		BinaryFormatter binaryFormatter = new BinaryFormatter();
		using (FileStream fileStream = File.Create(Path))
		{
			// The version is written before the list; both readers depend on this order.
			binaryFormatter.Serialize(fileStream, m_databaseVersion);
			binaryFormatter.Serialize(fileStream, m_definitions);
			fileStream.Close();
		}
	}

	public void LoadVersion() 
	{
		// -1 marks no usable data; it stays -1 when the file is missing or when the definition
		// list fails to deserialize.
		m_databaseVersion = -1;
		if (File.Exists(Path))
		{
			using (FileStream fileStream = File.Open(Path, FileMode.Open))
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				m_databaseVersion = (int) binaryFormatter.Deserialize(fileStream);
				try
				{
					m_definitions = (List<T>) binaryFormatter.Deserialize(fileStream);
				}
				catch(System.Exception ex)
				{
					m_databaseVersion = -1;
					Debug.Log("Exception : " + ex.Message);
				}
				finally
				{
					fileStream.Close();
				}
			}
		}
	}

	public bool Load() 
	{
		// This will only load if we have no data.
		if (m_databaseVersion == -1 || m_definitions.Count > 0)
		{
			return false;
		}

		if (File.Exists(Path))
		{
			using (FileStream fileStream = File.Open(Path, FileMode.Open))
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				m_databaseVersion = (int) binaryFormatter.Deserialize(fileStream);
				m_definitions = (List<T>) binaryFormatter.Deserialize(fileStream);

				fileStream.Close();
				return true;
			}
		}

		m_databaseVersion = -1;
		return false;
	}

	public void LoadFromData( IDictionary<string, object> data )
	{
		// Get the version of the database.
		int version = -1;
		List<object> definitions;
		// Both the "version" number and the DataKey list must be present; otherwise no definition
		// is created and nothing is saved.
		if( CFUtilities.TryGetNumericValue( data, "version", ref version ) && MelriLor.FenbeLio.Helpers.TryGetTypedValue( data, DataKey, out definitions ) )
		{
			// Go through all of the items definitions.
			for( int i = 0; i < definitions.Count; i++ )
			{
				// Get the data for the item out.
				IDictionary<string, object> itemData = definitions[i] as IDictionary<string, object>;
				if( itemData == null )
				{
					continue;
				}
				
				// Get the id out.
				object extractObject = itemData["id"];
				if( extractObject == null )
				{
					continue;
				}
				// Unboxing needs the id to be boxed as a long, so any other numeric type throws
				// InvalidCastException; the int cast then drops the upper bits.
				var extractedLong = (long)extractObject;
				
				// Create a definition of the appropriate type.
				int extractedId = (int) extractedLong;
				CreateDefinition( itemData, extractedId );
			}
			
			// Now save out the database.
			Save( version );
		}
	}
	#endregion

	#region [Protected Constructor]

	protected SerializableDatabase() {}

	#endregion

	#region [Member Variables]

	[SerializeField]
	protected int m_databaseVersion = -1;
	#endregion
}
