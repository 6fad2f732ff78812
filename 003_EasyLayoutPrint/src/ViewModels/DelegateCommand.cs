/*
 * Wraps two delegates as a WPF ICommand: Execute forwards the parameter to the execute delegate,
 * and CanExecute returns the predicate's answer. The constructor replaces null delegates with a
 * no-op and an always-true predicate, so both properties always hold a delegate. CanExecuteChanged
 * fires only when OnCanExecuteChanged is called; nothing in the class raises it by itself.
 */
using System;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels
{
   /// <summary>
   /// デリゲートコマンド
   /// </summary>
   class DelegateCommand : ICommand
   {
       /// <summary>
       /// CanExecuteが変更されたときに呼ばれるイベント
       /// OnCanExecuteChangedを呼んでおくように
       /// </summary>
       public event EventHandler CanExecuteChanged;

       /// <summary>
       /// Executeのデリゲート
       /// </summary>
       public Action<object> OnExecute
       {
           get;
           private set;
       }

       /// <summary>
       /// CanExecuteのデリゲート
       /// </summary>
       public Func<object, bool> OnCanExecute
       {
           get;
           private set;
       }

       /// <summary>
       /// コンストラクタ
       /// </summary>
       /// <param name="execute">Executeのデリゲート</param>
       /// <param name="canExecute">CanExecuteのデリゲート</param>
       public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
       {
           if (execute == null)
           {
               // A missing action becomes a no-op, so Execute then does nothing instead of
               // throwing.
               this.OnExecute = param => { };
           }
           else
           {
               this.OnExecute = execute;
           }

           if (canExecute == null)
           {
               // A missing predicate means the command is always enabled.
               this.OnCanExecute = param => { return true; };
           }
           else
           {
               this.OnCanExecute = canExecute;
           }
       }

       /// <summary>
       /// CanExecuteが変更されたときに呼ばれるメソッド
       /// CanExecuteChanged(イベント)を第２引数を空にして呼び出している
       /// </summary>
       public virtual void OnCanExecuteChanged()
       {
           // Bound controls re-query CanExecute only when this event fires, so call this whenever
           // the predicate's inputs change.
           if (CanExecuteChanged != null)
           {
               CanExecuteChanged(this, EventArgs.Empty);
           }
       }

       /// <summary>
       /// 実行可能かどうか
       /// </summary>
       /// <param name="parameter">コマンドパラメータ</param>
       /// <returns>true:実行可能 / false:実行不可能</returns>
       public bool CanExecute(object parameter)
       {
           return (this.OnCanExecute != null) && (this.OnCanExecute(parameter));
       }

       /// <summary>
       /// 実行時に呼ばれるメソッド
       /// </summary>
       /// <param name="parameter">コマンドパラメータ</param>
       public void Execute(object parameter)
       {
           this.OnExecute(parameter);
       }
   }
}
