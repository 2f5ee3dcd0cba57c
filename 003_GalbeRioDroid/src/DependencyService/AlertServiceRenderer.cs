/*
 * Empty Android implementation of the alert-service interface with only a no-argument constructor.
 */
using GalbeRio.Interfaces;

namespace GalbeRio.Droid.DependencyService
{
    public class AlertServiceRenderer : IAlertService
    { 
       
        public AlertServiceRenderer()
        {
        }
 



    }
}
