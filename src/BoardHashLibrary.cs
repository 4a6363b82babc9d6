/*
 * Keeps a process-wide map from an int hash to a short steps value. Load fills it from each file
 * in the library folder whose name contains .bytes and not .meta, and Save writes it back to a
 * per-device file. Add, Delete and Save return without doing anything until Load has created the
 * map. Add, Delete, CheckHash and the background save all lock on the map itself.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public class BoardHashLibrary
{
	public static void Load()
	{
		mSaveFileName = "Assets/MapEditor/HashLibrary/HashLibrary_" +  SystemInfo.deviceName + ".bytes";
		mData = new Dictionary<int, short>(1000000);
		string[] files = System.IO.Directory.GetFiles ("Assets/MapEditor/HashLibrary");
		foreach (string f in files )
		{
			if ( f.Contains(".meta") )
				continue;
			if ( ! f.Contains(".bytes") )
				continue;
			if ( !System.IO.File.Exists ( f ) )
				continue;
			try 
			{
				Debug.Log ( "Load Hash Library:" + f );
				using BinaryReader br = new BinaryReader(new FileStream(f, FileMode.Open));
				// Each file holds a count followed by that many pairs of a 4-byte hash and a
				// 2-byte steps value; when a hash appears in several files, the first one read
				// wins.
				int count = br.ReadInt32 ();
				for (int i = 0; i < count; i++) 
				{
					int hash = br.ReadInt32 ();
					short steps = br.ReadInt16 () ;
					if ( mData.ContainsKey (hash)==false )
						mData.Add (hash, steps);
				}
				br.Close ();
			}
			catch ( Exception e )
			{
				Debug.Log ( e );
			}
		}
		Debug.Log ( "HashLibraryCount:" + mData.Count );
	}
	
	
	public static void Save()
	{
		if (  mData == null )
			return;
		// The write runs on a thread-pool thread, so Save returns before the file is written.
		// Holding the lock keeps Add and Delete from changing the map while it is being
		// enumerated.
		ThreadPool.QueueUserWorkItem( state =>{ 
			lock ( mData )
			{
				try 
				{
					using BinaryWriter bw = new BinaryWriter(new FileStream(mSaveFileName, FileMode.OpenOrCreate));
					bw.Write(mData.Count);
					foreach (var kv in mData)
					{
						bw.Write(kv.Key);
						bw.Write(kv.Value);
					}
					bw.Close();
					Debug.Log ("HashLibrary Saved:" + mData.Count);
				}
				catch ( Exception e)
				{
					Debug.LogError ( e );
				}	
			}
		} );
	}
	
	public static void Add( int hash, short steps )
	{
		if ( mData == null )
			return;
		lock ( mData )
		{
			if ( mData.ContainsKey ( hash) == false )
			{
				mData.Add  (  hash , steps );
				mAddedCountSinceLoad++;
			}
		}
		// Every 50 newly added hashes trigger a save. For example, the 50th new entry resets the
		// counter to 0 and queues a write.
		if ( mAddedCountSinceLoad >= 50 )
		{
			mAddedCountSinceLoad = 0;
			Save(); //auto save
		}
	}
	
	public static void Delete( int hash )
	{
		if ( mData == null )
			return;
		lock ( mData )
		{
			if ( mData.ContainsKey(hash) )
				mData.Remove (hash);
		}
	}
	
	public static short CheckHash( int hash )
	{
		lock ( mData )
		{
			if ( mData.ContainsKey(hash) )
				return mData[hash];
			return HashNotExist;
		}
	}
	
	public const short NoAnswer = - 1;
	public const short HashNotExist = -2;
	private static Dictionary<int,short> mData = null;
	private static string mSaveFileName = "";
	private static volatile int mAddedCountSinceLoad = 0 ;
}
