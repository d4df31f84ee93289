/*
 * Adapts two settable delegates to WPF's ICommand, letting a view model bind controls to lambdas.
 */
using System;
using System.Windows.Input;

namespace PeltaVio.Common
{
    public class RelayCommandBase : ICommand
    {
        // 委托属性
        // 用于存储传入方法的委托
        public Action<object> DoExcute { get; set; }
        public Func<object, bool> DoCanExcute { get; set; }

        #region ICommand  成员
        //添加提示当前可执行状态变更事件
        //说明：命令将根据此事件判断当前可执行状态
        public event EventHandler CanExecuteChanged;

        //判断是否设置委托并返回对应值
        //如果设置了委托属性则返回对应委托运行返回值，没有设置则总可执行
        //说明：命令将根据此方法返回值判断当前可执行状态
        public bool CanExecute(object parameter)
        {
            // With no DoCanExcute set the command counts as executable; nothing here raises
            // CanExecuteChanged.
            return DoCanExcute?.Invoke(parameter) ?? true;
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public void Execute(object parameter)
        {
            // With no DoExcute set, executing does nothing.
            DoExcute?.Invoke(parameter);
        }
        #endregion
    }
}
