/*
 * Checks the app's dependency wiring by reading the Autofac container and NavigationService's
 * view-model-to-page map through their private fields. It then builds each registered view model
 * and its mapped page, and collects failures so one run reports every broken one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using LorroTix.Bootstrap;
using LorroTix.Helper;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    public class PagesTests
    {
        /// <summary>
        /// After the app's own start, every view model the container registers resolves with its
        /// services, and every page NavigationService maps is built as it builds it: the page's own
        /// constructor, then the view model from the container as its binding context.
        /// </summary>
        [Fact]
        public void EveryViewModelResolvesAndEveryMappedPageIsCreatedWithIt()
        {
            AppSession.SignIn();
            // The field is read by name, so renaming it in AppContainer breaks this line.
            var container = (IContainer)typeof(AppContainer).GetField("_container", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // A type registered under several registrations appears once per registration, and
            // each one counts at the end.
            var viewModels = container.ComponentRegistry.Registrations
                .SelectMany(r => r.Services.OfType<TypedService>())
                .Select(s => s.ServiceType)
                .Where(t => typeof(ViewModelBase).IsAssignableFrom(t))
                .ToList();
            var navigation = AppContainer.Resolve<INavigationService>();
            var pages = (Dictionary<Type, Type>)typeof(NavigationService).GetField("_mappings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(navigation);
            var failures = new List<string>();
            foreach (var viewModel in viewModels)
            {
                try
                {
                    // Mapped pages need a parameterless constructor; a page whose constructor
                    // throws fails through a reflection wrapper.
                    var page = pages.TryGetValue(viewModel, out var pageType) ? (Page)Activator.CreateInstance(pageType) : null;
                    var context = AppContainer.Resolve(viewModel);
                    Assert.IsType(viewModel, context);
                    if (page != null)
                    {
                        page.BindingContext = context;
                    }
                }
                catch (Exception e)
                {
                    // GetBaseException strips wrappers such as TargetInvocationException to show
                    // the inner cause.
                    failures.Add(viewModel.Name + ": " + e.GetBaseException().Message);
                }
            }
            Assert.True(failures.Count == 0, string.Join("\n", failures));
            // Pinned total: adding or removing a view model registration requires updating it.
            Assert.Equal(133, viewModels.Count);
            // Every view model in the page map must also be registered.
            Assert.Empty(pages.Keys.Except(viewModels));
        }
    }
}
