namespace DSRAdapterDataConduITIntegrator
{
    partial class ProjectInstaller
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.WinServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.WinServiceServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // WinServiceProcessInstaller
            // 
            this.WinServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.WinServiceProcessInstaller.Password = null;
            this.WinServiceProcessInstaller.Username = null;
            // 
            // WinServiceServiceInstaller
            // 
            this.WinServiceServiceInstaller.DisplayName = "DSR Adapter- DataConduIT Integrator";
            this.WinServiceServiceInstaller.ServiceName = "DSR Adapter- DataConduIT Integrator";
            this.WinServiceServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.WinServiceProcessInstaller,
            this.WinServiceServiceInstaller});
        }

        private System.ServiceProcess.ServiceProcessInstaller WinServiceProcessInstaller;
        public System.ServiceProcess.ServiceInstaller WinServiceServiceInstaller;
    }
}
