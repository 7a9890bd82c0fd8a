/*
 * Presentation hint naming the view-model type that a presenter is asked to close.
 */
using System;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Application
{
    public class CloseViewModelPresentationHint : MvxPresentationHint
    {
        public CloseViewModelPresentationHint(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; set; }
    }
}
