/*
 * Keeps a list of contexts, each pairing a target element of type T with saved data of type D.
 * Entries can be removed one at a time, or all entries pointing at a given element at once.
 * GetRegisterdContexts returns a copy, so callers can change the manager while iterating over the
 * result.
 */
using System.Collections.Generic;
using System.Linq;

namespace EasyLayoutPrint.Views.Controls.EditPage
{
  public class MulticastOperationContextMgr<T, D> where T : class where D : class
  {
    private List<MulticastOperationContext<T, D>> targetList;

    public MulticastOperationContextMgr()
    {
      targetList = new List<MulticastOperationContext<T, D>>();
    }

    public void Clear()
    {
      targetList.Clear();
    }

    public void Add(MulticastOperationContext<T, D> ctx)
    {
      targetList.Add(ctx);
    }

    public void Remove(MulticastOperationContext<T, D> ctx)
    {
      targetList.Remove(ctx);
    }

    public void Remove(T targetElement)
    {
      // Because T is only constrained to class, == here compares references.
      targetList.RemoveAll(x => x.TargetElement == targetElement);
    }

    public List<MulticastOperationContext<T, D>> GetRegisterdContexts()
    {
      return targetList.ToList();
    }

  }


  // T:ターゲットの要素型、D:Context保存データ　の型を指定
  public class MulticastOperationContext<T, D> where T : class where D : class
  {
    public MulticastOperationContext(T elm = null, D ctxdata = null)
    {
      TargetElement = elm;
      ContextData = ctxdata;
    }

    public D ContextData { get; set; }

    public T TargetElement { get; set; }

  }
}
