using log4net;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace DrareVel
{
	[Serializable()]
	public class MyUserException : Exception
	{
		//
		// For guidelines regarding the creation of new exception types, see
		//    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
		// and
		//    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
		//

		public MyUserException()
		{
		}

		public MyUserException(string message)
			: base(message)
		{
		}

		public MyUserException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected MyUserException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public MyUserException(string format, params object[] args)
			: base(string.Format(format, args))
		{
		}
	}

	public class MyMutex : IDisposable
	{

		private Mutex _m;
		private bool bAcquired;
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()
			.DeclaringType);

		public MyMutex(string name, bool initiallyOwned = true)
		{
			try
			{
				try
				{
					_m = Mutex.OpenExisting(name);
				}
				catch
				{
					_m = new System.Threading.Mutex(false, name);
				}

				if (initiallyOwned)
				{
					try
					{
						bAcquired = _m.WaitOne();
					}
					catch (AbandonedMutexException)
					{
						bAcquired = true;
					}
				}
			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
				throw;
			}
		}

		public bool WaitOne()
		{
			try
			{
				bAcquired = _m.WaitOne();
			}
			catch (AbandonedMutexException)
			{
				bAcquired = true;
			}
			return bAcquired;
		}

		#region IDisposable Members

		// Implement IDisposable.
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// Use C# destructor syntax for finalization code.
		~MyMutex()
		{
			// Call Dispose with false.  Since we're in the
			// destructor call, the managed resources will be
			// disposed of anyways.
			Dispose(false);
		}

		// The bulk of the clean-up code is implemented in Dispose(bool)
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// free managed resources
				try
				{
					if (_m != null)
					{
						if (_m != null)
						{
							if (bAcquired)
							{
								try
								{
									_m.ReleaseMutex();
								}
								catch (Exception ex)
								{
									log.ErrorFormat("ReleaseMutex failed: {0}", ex.ExceptionToString());
								}
								bAcquired = false;
							}
							_m.Dispose();
							_m = null;
						}
					}
				}
				catch
				{

				}
			}
			// free native resources if there are any.
		}
		#endregion
	}

	public class BenchmarkTest : IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()
		   .DeclaringType);

		public static logBM _default_callback = null;

		public delegate void logBM(string code, double value);

		private DateTime dtStart;
		private string _code;
		private logBM _callback;
		private bool _debugOnly;

		public BenchmarkTest(string code, logBM callback = null, bool bDebugOnly = true)
		{
			dtStart = DateTime.UtcNow;
			_code = code;
			_callback = callback ?? _default_callback;
			_debugOnly = bDebugOnly;
		}

		#region IDisposable Members

		// Implement IDisposable.
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// Use C# destructor syntax for finalization code.
		~BenchmarkTest()
		{
			// Call Dispose with false.  Since we're in the
			// destructor call, the managed resources will be
			// disposed of anyways.
			Dispose(false);
		}

		// The bulk of the clean-up code is implemented in Dispose(bool)
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// free managed resources

				var t = (DateTime.UtcNow - dtStart);

				if (_callback != null)
				{
					_callback(_code, t.TotalMilliseconds);
					return;
				}
				else
				{
					if (_debugOnly == false)
					{
						log.InfoFormat("Benchmark ({0}): {1:n0} ms", _code, t.TotalMilliseconds);
					}
					else
					{
						log.DebugFormat("Benchmark ({0}): {1:n0} ms", _code, t.TotalMilliseconds);
					}
				}
			}
			// free native resources if there are any.
		}
		#endregion
	}
}
