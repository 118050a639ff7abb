/*
 * Supplies the boot services with this product's fixed settings: console startup, portable use
 * allowed, its product code and required license roles. It also supplies an about text that is an
 * empty string, since nothing is appended to the builder.
 */
using WelmeLio.ApplicationCore.Boot.Services;

using System.Text;


namespace VelriTro.MessageHost.Services
{
   /// <summary>
   /// Defines attributes unique to this application
   /// </summary>
   public class AppProductMessageHostService : AppProductService
   {
      public override StartupType StartupMode { get { return StartupType.Console; } }
      public override bool AllowPortable { get { return true; } }

      public override string ProductCode { get { return "LINKR"; } }

      public override string LicenseRolesRequired { get { return "PRO_FULL"; } }


      public override string GetAboutText()
      {
         StringBuilder sb = new StringBuilder();

         return sb.ToString();
      }
   }

}
