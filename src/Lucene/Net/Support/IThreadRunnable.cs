namespace Lucene.Net.Support
{
	/// <summary> This interface should be implemented by any class whose instances are intended
	/// to be executed by a thread.
	/// 
	/// </summary>
	public interface IThreadRunnable
	{
        /// <summary> This method has to be implemented in order that starting of the thread causes the object's 
        /// run method to be called in that separately executing thread.
        /// 
        /// </summary>
        void Run();
	}
}
