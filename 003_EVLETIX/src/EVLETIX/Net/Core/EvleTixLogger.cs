using System;
using System.Collections;

namespace EVLETIX.Net.Core
{
	public class NetLogger
	{
		#region Object
		internal object _syncRoot;
		#endregion
	
		#region Variables
		internal	bool				_enabled;
	    internal	ArrayList			_messages;
		internal	bool ZU000000027 { get { return _enabled; } set { _enabled = value; } }
		internal	bool m_boLoggerEnabled { get { return _enabled; } set { _enabled = value; } }
		internal	bool isEnabled { get { return _enabled; } }
		internal	bool DoDebug { get { return _enabled; } }
		internal	bool LogWarning { get { return _enabled; } }
		internal	bool JSystemMsg { get { return _enabled; } }
		internal	bool WriteLogStatus { get { return _enabled; } }
		internal	ArrayList m_LogMessages { get { return _messages; } }
		#endregion

		#region Constructors
		internal NetLogger()
		{
			_syncRoot = new object();
			_enabled	= true;
			_messages	= new ArrayList(16);
		}
		internal void _Z_Dispose()
		{
			if(_messages!=null) { _messages.Clear(); _messages=null; }
			if(_syncRoot!=null) { _syncRoot=null; }
		}
		#endregion


		#region Properties

		/// <summary>
		/// Get or set whether the logger accumulates messages.
		/// <para>
		/// اگر این ویژگی روی مقدار false تنظیم گردد, متدهای ارائه شده
		/// در این کلاس در این حالت قادر به افزودن پیغام به لیست داخلی نخواهند بود.
		/// مقدار پیش فرض این ویژگی true می باشد.
		/// </para>
		/// </summary>
		public bool Enabled
		{ 
			get { return _enabled; }
			
			set
			{ 
				_enabled = value;
				// If logging is forced to stop, then it just tries to clear the message log list.
				if(!_enabled) ClearAll();
			}
		
		}


		#endregion

		#region Public methods

		/// <summary>
		/// Inserts the passed message at the end of the log list.
		/// <para>
		/// If the string exceeds 128 characters, it breaks the whole message into several sentences.
		/// </para>
		/// </summary>
		public void InsertMessage(string message)
		{
			if(!(_enabled == true && message!=null) || message.Length < 1 ) return;
			message = message.Trim();
			int SegmentSize = 128;
			if(message.Length > SegmentSize)
			{
				lock(_syncRoot) 
				{ 
					_messages.Add(message.Substring(0 , SegmentSize)); 
				}
				message = message.Remove(0 , SegmentSize );
				
				if(message.Length > SegmentSize)
				{
					while(true)
					{
						if(message.Length > SegmentSize)
						{
							lock(_syncRoot) 
							{ 
								_messages.Add("....| " + message.Substring(0 , SegmentSize)); 
							}
							message = message.Remove(0 , SegmentSize );
						}
						else
						{
							// Add the last segment of the log
							lock(_syncRoot) 
							{ 
								_messages.Add("....| "  + message ); 
							}
							break;
						}
					}
				}
				else
				{
					// Add the last segment of the log
					lock(_syncRoot) 
					{ 
						_messages.Add(message); 
					}
				}
			}
			else
			{
				lock(_syncRoot) 
				{ 
					_messages.Add(message); 
				}
			}
		}
		
		/// <summary>
		/// Creates an array of messages in the list and returns it.
		/// <para>
		/// After execution of this function, the local message list will clears.
		/// Do not use this function if you don't have to clear the local message list.
		/// </para>
		/// </summary>
		public string[] GetClearLogger()
		{
			if(!_enabled) return null;
			int counter=0;
			lock(_syncRoot) { counter = _messages.Count; }
			if(!(counter>0)) return null;
			
			string[] LogArray=null;
			lock(_syncRoot) 
			{ 
				LogArray = new string[counter];
				for(int i=0; i<counter; i++)
				{ 
					LogArray[i] = (string)_messages[i];
				}
				_messages.Clear();
			}
			
			return LogArray;
		}

		/// <summary>
		/// Returns the number of messages in the log list.
		/// </summary>
		public int Count()
		{ 
			return _messages.Count;
		}

		/// <summary>
		/// Clear all messages in the log list.
		/// </summary>
		public void ClearAll()
		{ 
			if(!_enabled) return;
			lock(_syncRoot) { _messages.Clear(); }
		}
		#endregion
	}
}
