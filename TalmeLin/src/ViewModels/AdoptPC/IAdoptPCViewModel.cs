/*
 * Sets the contract for the adopt view model: the events it raises to switch to another view model
 * type, close a given window, or show the private key view.
 */
using System;
using System.Windows;

namespace TalmeLin.ViewModels.AdoptPC
{
    public delegate void ChangeViewEventHandler(Type viewModelType);
    public delegate void CloseWindowEventHandler(Window window);
    /// <summary>
    /// To Load AdpotPCView
    /// </summary>
    public interface IAdoptViewModel
    {
        event ChangeViewEventHandler ChangeView;
        event CloseWindowEventHandler CloseWindow;
        event ShowPvtKeyViewHandler ShowPvtKeyViewFromAdopt;
    }
    public delegate void ShowPvtKeyViewHandler();
}
