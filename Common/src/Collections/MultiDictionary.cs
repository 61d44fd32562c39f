/*
 * Maps each key to a list of values, backed by an OrderedDictionary whose lists are created on the
 * first Add or AddAll for that key. TryGetValue, the indexer and enumeration hand out those stored
 * lists directly, so a caller that changes one changes this dictionary. Remove drops a key once
 * its last value is gone, while RemoveAll drops a key together with its whole list. The class also
 * works as an ILookup, giving one grouping per key over the same lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Common.Collections
{
		public class MultiDictionary<TKey, TValue> : ILookup<TKey, TValue>
		{
				private readonly OrderedDictionary<TKey, List<TValue>> dict;
				/// <summary>
				/// This empty list is never stored under a key.
				/// </summary>
				private static readonly List<TValue> EmptyList = new List<TValue>();

				public MultiDictionary()
				{
						this.dict = new OrderedDictionary<TKey, List<TValue>>();
				}

				public MultiDictionary( IEqualityComparer<TKey> comparer )
				{
						this.dict = new OrderedDictionary<TKey, List<TValue>>( comparer );
				}

				/// <summary>
				/// The list returned is the one stored under the key, so editing it edits this
				/// dictionary.
				/// </summary>
				public bool TryGetValue( TKey key, out List<TValue> value )
				{
						return this.dict.TryGetValue( key, out value );
				}

				public void Add( TKey key, TValue value )
				{
						List<TValue> list;
						// Lists are created lazily, so a key exists only after a value has been
						// added for it.
						if ( !this.dict.TryGetValue( key, out list ) )
						{
								list = new List<TValue>();
								this.dict.Add( key, list );
						}
						list.Add( value );
				}

				public OrderedDictionary<TKey, List<TValue>>.KeyCollection Keys
				{
						get { return this.dict.Keys; }
				}

				public void AddAll( TKey key, IEnumerable<TValue> values )
				{
						List<TValue> list;
						// The key is created here even when values is empty, which leaves an empty
						// list stored under it.
						if ( !this.dict.TryGetValue( key, out list ) )
						{
								list = new List<TValue>();
								this.dict.Add( key, list );
						}
						foreach ( TValue value in values )
						{
								list.Add( value );
						}
				}

				public bool RemoveAll( TKey key )
				{
						return this.dict.Remove( key );
				}

				public bool Remove( TKey key, TValue value )
				{
						List<TValue> list;
						// The && stops early, so list.Remove runs only for a known key; it removes
						// just the first equal item, e.g. a list [3, 3] becomes [3] and the key
						// stays.
						if ( this.dict.TryGetValue( key, out list ) &&
						     list.Remove( value ) )
						{
								// Dropping the emptied key means ContainsKey and Count no longer
								// see it.
								if ( list.Count == 0 )
										this.dict.Remove( key );
								return true;
						}
						return false;
				}

				public bool ContainsKey( TKey key )
				{
						return this.dict.ContainsKey( key );
				}

				public bool ContainsValue( TKey key, TValue value, IEqualityComparer<TValue> comparer = null )
				{
						List<TValue> list;
						if ( this.dict.TryGetValue( key, out list ) )
								return list.Contains( value, comparer ?? EqualityComparer<TValue>.Default );

						return false;
				}

				public IEnumerable<TValue> Values
				{
						// Flattened lazily, so each enumeration walks the current lists afresh in
						// the dictionary's key order.
						get { return this.dict.SelectMany( kvp => kvp.Value ); }
				}

				public void Clear()
				{
						this.dict.Clear();
				}

				public List<TValue> this[ TKey key ]
				{
						get
						{
								List<TValue> list;
								if ( this.dict.TryGetValue( key, out list ) )
								{
										return list;
								}
								// A missing key gets a fresh list that is not stored, so adding to
								// it does not add anything to the dictionary.
								return new List<TValue>();
						}
				}

				/// <summary>
				/// Counts keys, not values: Add("a", 1) then Add("a", 2) gives 1.
				/// </summary>
				public int Count { get { return this.dict.Count; } }

				IEnumerable<TValue> ILookup<TKey, TValue>.this[ TKey key ]
				{
						get { return this[ key ]; }
				}

				bool ILookup<TKey, TValue>.Contains( TKey key )
				{
						return this.dict.ContainsKey( key );
				}

				private sealed class Grouping : IGrouping<TKey, TValue>
				{
						private readonly TKey key;
						private readonly List<TValue> values;

						public Grouping( TKey key, List<TValue> values )
						{
								this.key = key;
								this.values = values;
						}

						public TKey Key { get { return this.key; } }

						public IEnumerator<TValue> GetEnumerator()
						{
								return this.values.GetEnumerator();
						}

						IEnumerator IEnumerable.GetEnumerator()
						{
								return this.values.GetEnumerator();
						}
				}

				public IEnumerator<IGrouping<TKey, TValue>> GetEnumerator()
				{
						foreach ( var pair in this.dict )
								yield return new Grouping( pair.Key, pair.Value );
				}

				IEnumerator IEnumerable.GetEnumerator()
				{
						return GetEnumerator();
				}
		}
}
