/*
 * Defines the COM-creatable KNmPrctl object and the connection state shared by its partial halves:
 * the WCF channel in com, the two values used to open it, and the last login input. Set_Appserver
 * must run first to open the channel, then ProgramLogin. InicializaServer replays both from the
 * stored values when a call fails, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using KNmPrctlBD.ServiceReference;
using System.ServiceModel.Channels;
using KactusDiscovery;
namespace KNmPrctlBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("F1C9A1F3-00B7-4768-81DC-CBB7A39EAFD6")]
    [ProgId("KNmPrctlBD.KNmPrctl")]

    public partial class KNmPrctl : IKNmPrctl, IAppServer, IDisposable
    {
        IKNmPrctlWCF com;
        string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Holds the last login input so InicializaServer can repeat the login; g_data_out and
        /// g_Txterror only receive the results of that repeated login.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        string g_valueA;
        string g_valueB;

        //Clase Constructor

        public KNmPrctl()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored values and logs in again with the stored input. The
        /// contract requires sessions, so a new channel needs its own login. A login result of 1 is
        /// raised as a COMException carrying the returned error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);

        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            ServiceWrapper<IKNmPrctlWCF> ws = new KactusDiscovery.ServiceWrapper<IKNmPrctlWCF>(valueA, valueB);
            this.com = ws.Channel;

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (this.com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead.
                if (((IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((IClientChannel)this.com).Abort();
                else
                    ((IClientChannel)this.com).Close();
            }

        }
        #endregion
    }
}
