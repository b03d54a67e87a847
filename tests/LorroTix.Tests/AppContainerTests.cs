using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using LorroTix.Bootstrap;
using LorroTix.Host;
using LorroTix.ViewModels.Base;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>
    /// The app's container, after the app's own start: every view model it registers is built
    /// with its services.
    /// </summary>
    public class AppContainerTests
    {
        [Fact]
        public void EveryRegisteredViewModelResolvesWithItsServices()
        {
            var dataFolder = Path.Combine(Path.GetTempPath(), "lorrotix-" + Guid.NewGuid().ToString("N"));
            AppStart.Start("http://127.0.0.1:9", dataFolder);
            var container = (IContainer)typeof(AppContainer).GetField("_container", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var viewModels = container.ComponentRegistry.Registrations
                .SelectMany(r => r.Services.OfType<TypedService>())
                .Select(s => s.ServiceType)
                .Where(t => typeof(ViewModelBase).IsAssignableFrom(t))
                .ToList();

            Assert.Equal(133, viewModels.Count);
            foreach (var type in viewModels)
            {
                Assert.IsType(type, AppContainer.Resolve(type));
            }
        }
    }
}
