/*
 * Keeps a list of profiles and at most one selected profile, and relays the selected profile's
 * Activated and Desactivated events as its own. Activating or deactivating first refreshes the
 * shared ServiceInfo, then passes its Services to the selected profile. Whenever the selection
 * changes or is cleared, the handlers move from the old profile to the new one, so only the
 * selected profile's events reach listeners. SetSelectedProfil changes the selection only while
 * the current profile is Inactive. ToXml and FromXml save and restore the list and the selected
 * profile's name.
 */
using System;
using System.Xml;
using System.Collections;
using DalvaRio.Utils;
using DalvaRio.ProcessManager.Logic.Infos;

namespace DalvaRio.ProcessManager.Logic.Profils
{
	public class ProfilManager
	{
		public const string XMLNAME = "PMProfils";
		public const string XMLNAME_SELECTED = "selpro";
		public ArrayList Profils = new ArrayList();
		private Profil selectedProfil;
		private ServiceInfo ServiceInfo;
		
		public Profil SelectedProfil
		{
			get
			{
				return this.selectedProfil;
			}
		}

		public ProfilState SelectedProfilState
		{
			get
			{
				if(this.selectedProfil!=null)
				{
					return this.selectedProfil.State;
				}
				// With nothing selected, the manager reports Inactive.
				return ProfilState.Inactive;
			}
		}

		public event ProfilActivatedEventHandler ProfilActivated;
		protected virtual void OnProfilActivated(bool fromThread)
		{
			if ( this.ProfilActivated != null )
			{
				this.ProfilActivated( this, new ProfilActivatedEventArgs(fromThread) );
			}
		}


		public event ProfilDesactivatedEventHandler ProfilDesactivated;
		protected virtual void OnProfilDesactivated(bool fromThread)
		{
			if ( this.ProfilDesactivated != null )
			{
				this.ProfilDesactivated( this, new ProfilDesactivatedEventArgs(fromThread) );
			}
		}

		public ProfilManager(ServiceInfo si)
		{
			this.ServiceInfo = si;
		}

		public void Clear()
		{
			// No state check is made here, so a profile that is still active loses its handlers,
			// and its later events no longer reach listeners.
			this.Profils.Clear();
			if(this.selectedProfil!=null)
			{
				// Unsubscribing with a new delegate works because delegates compare equal by
				// target and method.
				this.selectedProfil.Desactivated -= new ProfilDesactivatedEventHandler(selectedProfil_Desactivated);
				this.selectedProfil.Activated -= new ProfilActivatedEventHandler(selectedProfil_Activated);
			}
			this.selectedProfil = null;
		}

		public void AddProfil(Profil pro)
		{
			// Duplicate profiles or names are not checked; GetProfilByName returns the first
			// match.
			this.Profils.Add(pro);
		}

		public void RemoveProfil(Profil pro)
		{
			// Drops the selection first so it never points at a profile that is no longer in the
			// list, and stops relaying its events.
			if(pro.Equals(this.selectedProfil))
			{
				this.selectedProfil.Desactivated -= new ProfilDesactivatedEventHandler(selectedProfil_Desactivated);
				this.selectedProfil.Activated -= new ProfilActivatedEventHandler(selectedProfil_Activated);
				this.selectedProfil = null;
			}
			this.Profils.Remove(pro);
		}

		// Retourne la liste des noms des profils
		public ArrayList GetNameList()
		{
			ArrayList tmp = new ArrayList();

			foreach(Profil pro in this.Profils)
			{
				tmp.Add(pro.Name);
			}
			return tmp;
		}

		// Défini le profil sélectionné
		public void SetSelectedProfil(Profil pro)
		{
			// Si l'opération concerne le même profil
			if( (pro!=null) && (this.selectedProfil!=null) && pro.Equals(this.selectedProfil) ) return;

			// Si le profil sélectionné est actif
			if( (this.selectedProfil!=null) && this.SelectedProfilState!=ProfilState.Inactive ) return;

			// Reached only when nothing is selected or the current profile is Inactive; a null
			// argument deselects. Example: with A Active, SetSelectedProfil(B) returns unchanged,
			// and once A is Inactive the same call moves the handlers from A to B.
			if(this.selectedProfil!=null)
			{
				this.selectedProfil.Desactivated -= new ProfilDesactivatedEventHandler(selectedProfil_Desactivated);
				this.selectedProfil.Activated -= new ProfilActivatedEventHandler(selectedProfil_Activated);
			}
			
			this.selectedProfil = pro;
			
			if(pro!=null)
			{
				this.selectedProfil.Desactivated += new ProfilDesactivatedEventHandler(selectedProfil_Desactivated);
				this.selectedProfil.Activated += new ProfilActivatedEventHandler(selectedProfil_Activated);
			}
		}

		private void selectedProfil_Desactivated(object sender,ProfilDesactivatedEventArgs e)
		{
			this.OnProfilDesactivated(e.FromThread);
		}

		private void selectedProfil_Activated(object sender,ProfilActivatedEventArgs e)
		{
			this.OnProfilActivated(e.FromThread);
		}


		// Active le profil sélectionné
		public void ActivateSelectedProfil()
		{
			// Runs only for a selected, Inactive profile, and refreshes the services first so the
			// profile works on current state.
			if(this.SelectedProfil!=null && this.SelectedProfilState == ProfilState.Inactive)
			{
				this.ServiceInfo.Refresh();
				this.SelectedProfil.Activate(this.ServiceInfo.Services);
			}
		}

		// Désactive le profil sélectionné
		public void DesactivateSelectedProfil()
		{
			// Acts only from Active, so a profile in any other state is left untouched.
			if(this.SelectedProfil!=null && this.SelectedProfilState == ProfilState.Active)
			{
				this.ServiceInfo.Refresh();
				this.SelectedProfil.Desactivate(this.ServiceInfo.Services);
			}
		}


		public XmlElement ToXml()
		{
			XmlElement root = XmlUtil.CreateElement(XMLNAME);

			foreach(Profil pro in this.Profils)
			{
				 root.AppendChild(pro.ToXml());
			}

			if(this.SelectedProfil!=null)
			{
				// The selection is stored by name, so on reading back it maps to the first profile
				// with that name.
				XmlElement sel = XmlUtil.CreateElement(XMLNAME_SELECTED);
				sel.Attributes.Append( XmlUtil.CreateAttribute("name", this.SelectedProfil.Name) );
				root.AppendChild(sel);
			}
			return root;
		}

		public void FromXml(XmlElement item)
		{
			// Clear drops the old list and selection, which also leaves selectedProfil null so the
			// state check in SetSelectedProfil cannot block the restore below.
			this.Clear();

			// GetElementsByTagName searches all descendants, not only direct children.
			XmlNodeList tmp = item.GetElementsByTagName(Profil.XMLNAME);
			foreach(XmlElement el in tmp)
			{
				this.Profils.Add(new Profil(el));
			}

			tmp = item.GetElementsByTagName(XMLNAME_SELECTED);
			if(tmp.Count>0)
			{
				// If no profile has the stored name, the lookup gives null and nothing stays
				// selected.
				this.SetSelectedProfil( this.GetProfilByName(XmlUtil.GetAttributeValue((XmlElement)tmp[0], "name", "")) );
			}
		}

		public Profil GetProfilByName(string name)
		{
			foreach(Profil p in Profils)
			{
				// Exact, case-sensitive comparison; each profile's Name must be non-null.
				if(p.Name.Equals(name))
				{
					return p;
				}
			}
			return null;
		}
	}
}
