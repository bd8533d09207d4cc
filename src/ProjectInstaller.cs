/*
 * Installs the program as an automatically started service under LocalSystem; RunInstaller lets
 * the install tool find this class.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace DSRAdapterDataConduITIntegrator
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

    }
}
