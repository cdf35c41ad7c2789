/*
 * Keeps a list of processes the user has marked as known, each identified by name and path
 * compared without regard to case. Adds go through IsSafe, so entries already present, or named
 * idle or system, are not stored twice. Removes and lookups all route through IndexOf. The list
 * object is exposed directly through KnownProcessInternalList, which Config.Clear empties.
 */
using System.Collections;

namespace DalvaRio.ProcessManager.Logic.Processes{
	public class KnownProcessList : IEnumerable{
		private ArrayList list;

		/// <summary>
		/// Returns the live list rather than a copy, so callers can change it without Add's
		/// duplicate check.
		/// </summary>
		public ArrayList KnownProcessInternalList
		{
			get
			{
				return this.list;
			}
		}			

		public KnownProcessList(){
			this.list= new ArrayList();
		}
        /// <summary>
        /// using in Init Config or for reset list
        /// </summary>
        /// <param name="safeProcess"></param>
		public void Init(ArrayList safeProcess){
            //reset former list
            this.list.Clear();
			//load arraylist of KnownProcess
			foreach (KnownProcess sPro in safeProcess)
			{
				this.list.Add(sPro);
			}
		}
        /// <summary>
        /// Add a KnownProcess to the list
        /// </summary>
        /// <param name="pro"></param>
		public void Add(DALDADEXProcess pro){
			this.Add(pro.ProcessName,pro.ProcessPath);
		}
		/// <summary>
		/// Adds only when IsSafe finds no match. For example, "Notepad" at "C:\X\notepad.exe" is
		/// skipped when "notepad" at "c:\x\notepad.exe" is already stored.
		/// </summary>
		private void Add(string name, string path){
			KnownProcess sPro=new KnownProcess(name,path);
			if(!this.IsSafe(name,path)){
				this.list.Add(sPro);
			}		
		}
		public void Remove(string name, string path){
            int i = this.IndexOf(name, path);
            // IndexOf returns -1 when there is no match, so removing an unknown process does
            // nothing.
            if (i > -1)
            {
                this.list.RemoveAt(i);
            }
		}
		public void Remove(KnownProcess safePro){
			this.Remove(safePro.Name,safePro.Path);
		}
		public void Remove(DALDADEXProcess pro){
			this.Remove(pro.ProcessName,pro.ProcessPath);
		}
		
		private bool IsSafe(string name, string path){
			// These two names count as known without being stored. This comparison is
			// case-sensitive, unlike the one in IndexOf.
			if( name=="idle" || name=="system" ){
				return true;
			}
            int i=this.IndexOf(name,path);
            return !(i == -1);                  
		}
        /// <summary>
        /// check if passed process is known
        /// </summary>
        /// <param name="pro"></param>
        /// <returns></returns>
		public bool IsSafe(DALDADEXProcess pro){
			// Process IDs up to 8 are treated as known whatever their name or path.
			if(pro.ID<=8){
				return true;
			}
			return this.IsSafe(pro.ProcessName,pro.ProcessPath);

		}
		public int IndexOf(string name, string path){
            // Both sides are lowercased, so matching ignores case. name and path must not be null,
            // or ToLower throws.
            name = name.ToLower();
            path = path.ToLower();
			for(int i=0;i<this.list.Count;i++){
				KnownProcess sPro=(KnownProcess)this.list[i];
                if(sPro.Name.ToLower()==name && sPro.Path.ToLower()==path){
					return i;
				}
			}
			return -1;
		}
		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}
	}
}
