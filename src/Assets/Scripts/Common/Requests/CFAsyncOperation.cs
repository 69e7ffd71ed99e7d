/*
 * Lets a coroutine wait on a request. MoveNext and Current forward to a Wait enumerator built in
 * the constructor, which yields 0 on each step until Complete stores the data and sets IsComplete.
 */
using UnityEngine;
using System.Collections;

namespace CF.Online
{
  public class AsyncOperation<T> : IEnumerator
  {
    public object Current
    {
      get { return m_runner.Current; }
    }

    public bool IsComplete { get; private set; }
    public virtual bool IsSuccessful
    {
      // A null Request counts as successful, so success then depends on completion alone.
      get { return (Request == null || Request.IsSuccessful) && IsComplete; }
    }

    public virtual Request Request
    {
      get { return m_fenbeLioRequest; }
    }

    public T Data { get; private set; }

    public AsyncOperation(Request baseRequest)
    {
      m_fenbeLioRequest = baseRequest;
      Data = default(T);
      IsComplete = false;
      m_runner = Wait();
    }

    public bool MoveNext()
    {
      return m_runner.MoveNext();
    }

    public void Reset()
    {
    }

    public void Complete(T data)
    {
      Data = data;
      IsComplete = true;
    }

    public IEnumerator Wait()
    {
      while (!IsComplete)
      {
        yield return 0;
      }
    }

    IEnumerator m_runner;
    Request m_fenbeLioRequest;
  }

}
