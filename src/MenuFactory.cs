using System;
using System.Collections;

using Janus.Windows.UI.CommandBars;

namespace Velletec.Library.Grid {
    /// <summary>
    /// Klasa służąca do budowania menu. Menu podzielone jest na sekcję, które rodzielone są linią.
    /// </summary>
    public class MenuFactory {

        /// <summary>
        /// Wewnętrzna kolekcja sekcji.
        /// Klucz: id sekcji
		/// Wartość: polecenia w sekcji
        /// </summary>
        private Hashtable _sections = new Hashtable();

        /// <summary>
        /// Wewnętrzna kolekćja informacji, czy sekcja jest wyłączona. Domyślnie wszystkie sekcje są włączone (nie wyłączone:)).
        /// </summary>
        private Hashtable _disabledSections = new Hashtable();

        /// <summary>
        /// Zwraca polecenia w danej sekcji jako tablicę.
        /// </summary>
        public UICommand[] this[int sectionId] {
            // Returns a new array, so changing it does not change the section. An unknown id
            // throws NullReferenceException.
            get { return (UICommand[])((ArrayList)_sections[sectionId]).ToArray(typeof(UICommand)); }
        }

		/// <summary>
		/// Szuka i zwraca polecenie o podanym kluczu (jeśli jest to podpolecenie to najpierw znajdź polecenie nadrzędne).
		/// </summary>
        public UICommand this[string key] {
            get {
                UICommand[] uiCommands = null;
                // Hashtable key order is unspecified, so if two sections hold the same key, which
                // command is returned is not defined. Only top-level commands in sections are
                // compared.
                int[] sectionIds = new int[_sections.Count];
                _sections.Keys.CopyTo(sectionIds, 0);

                for (int i = 0; i < sectionIds.Length; i++) {
                    uiCommands = this[sectionIds[i]];
                    for (int j = 0; j < uiCommands.Length; j++) {
                        if(uiCommands[j].Key.Equals(key)) {
                            return uiCommands[j];
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Dodaje sekcję.
		/// </summary>
        /// <exception cref="System.InvalidOperationException">
		/// Gdy sekcja o takiem indeksie już istnieje.
		/// </exception>
        public void AddSection(int sectionId) {
            if(_sections.ContainsKey(sectionId)) {
                throw new System.InvalidOperationException("Sekcja o takim identyfikatorze już istnieje.");
            }
            _sections.Add(sectionId, new ArrayList());
            // Every section gets a flag here, so the (bool) cast in ProduceMenu never meets a null
            // entry.
            _disabledSections.Add(sectionId, false);
        }

        /// <summary>
        /// Method adds section with lowest identifier (sectionId - param). If there are no sections section with identifier 0 is added.
        /// </summary>
        /// <returns>Zwraca indetyfikator nowej sekcji.</returns>
        public int AddFirstSection() {
            int sectionId;
            int[] sectionsIds = new int[_sections.Count];
            _sections.Keys.CopyTo(sectionsIds, 0);
            System.Array.Sort(sectionsIds);

            if(sectionsIds.Length == 0) {
                sectionId = 0;
            } else {
                // One below the current lowest id. For example, ids {2, 5} give 1. Ids need not be
                // contiguous.
                sectionId = sectionsIds[0] - 1;
            }
			
            this.AddSection(sectionId);

            return sectionId;
        }

        /// <summary>
        /// Method adds section with highest identifier (sectionId + param).
        /// </summary>
        /// <returns>Zwraca identyfikator nowej sekcji.</returns>
        public int AddLastSection() {
            int sectionId;
            int[] sectionsIds = new int[_sections.Count];
            _sections.Keys.CopyTo(sectionsIds, 0);
            System.Array.Sort(sectionsIds);

            if(sectionsIds.Length == 0) {
                sectionId = 0;
            } else {
                // One above the current highest id. For example, ids {2, 5} give 6.
                sectionId = sectionsIds[sectionsIds.Length - 1] + 1;
            }

            this.AddSection(sectionId);

            return sectionId;
        }

        /// <summary>
        /// Metoda usuwa sekcję. Wszystkie polecenia w danej sekcji także są usuwane.
        /// </summary>
        public void RemoveSection(int sectionId) {
            _sections.Remove(sectionId);
            _disabledSections.Remove(sectionId);
        }

        /// <summary>
        /// Metoda sprawdza czy istenieje sekcja o danym identyfikatorze.
        /// </summary>
        public bool SectionExists(int sectionId) {
            if(_sections.ContainsKey(sectionId)) {
                return true;
            } else {
                return false;
            }
        }

		/// <summary>
		/// Metoda włącza daną sekcję. Włączona sekcja jest wyświetlana przy budowaniu menu, pod warunkiem, że zawiera jakąs pozycję widoczną i włączoną.
		/// </summary>
        public void EnableSection(int sectionId) {
            // For an id with no section this creates only a flag entry. ProduceMenu walks the
            // section ids, so that entry is never read.
            _disabledSections[sectionId] = false;
        }

		/// <summary>
		/// Metoda wyłącza daną sekcję. Wyłączona sekcja nie jest wyświetlana przy budowaniu menu.
		/// </summary>
        public void DisableSection(int sectionId) {
            _disabledSections[sectionId] = true;
        }

		/// <summary>
		/// Metoda dodaje polecenie (UICommand) do daenej sekcji.
		/// </summary>
		/// <returns>Zwraca index dodanego elementu</returns>
        public int AddUICommandToSection(int sectionId, UICommand uiCommand) {
            return ((ArrayList)_sections[sectionId]).Add(uiCommand);
        }

        /// <summary>
        /// Metoda dodaje polecenie (UICommand) z podanymi parametrami do daenej sekcji.
        /// </summary>
        /// <returns>Zwraca index dodanego elementu</returns>
        public int AddUICommandToSection(int section, string key, string text, CommandEventHandler clickHandler) {
            UICommand uiCommand = new UICommand(key, text);
            if(clickHandler != null) {
                uiCommand.Click += new CommandEventHandler(clickHandler);
            }
            
            return this.AddUICommandToSection(section, uiCommand);
        }

		/// <summary>
		/// Metoda dodaje wiele poleceń (UICommand) do danej sekcji.
		/// </summary>
        public void AddMenuCommandRangeToSection(int sectionId, UICommand[] uiCommands) {
            ((ArrayList)_sections[sectionId]).AddRange(uiCommands);
        }

		/// <summary>
		/// Metoda usuwa polecenie z danej sekcji.
		/// </summary>
        public void RemoveMenuFromSection(int sectionId, UICommand uiCommand) {
            ((ArrayList)_sections[sectionId]).Remove(uiCommand);
        }

		/// <summary>
		/// Metoda produkuje menu na podstawie dodanych poleceń w sekcjach. Tworzona jest nowa kolekcja, tak wiec zmiany w menu należy wprowadzać dodając polecenia w sekcji poleceń.
		/// </summary>
        public UICommand[] ProduceMenu() {
            ArrayList uiCommands = new ArrayList();
            bool firstInSection = true;
            bool firstSection = true;

            int[] sectionIds = new int[_sections.Count];
            _sections.Keys.CopyTo(sectionIds, 0);
            // Sorting makes sections appear in ascending id order.
            System.Array.Sort(sectionIds);

            for (int i = 0; i < sectionIds.Length; i++) {
                firstInSection = true;

                if(!(bool)_disabledSections[sectionIds[i]]) {
                    for (int j = 0; j < ((ArrayList)_sections[sectionIds[i]]).Count; j++) {
                        // Only commands whose Enabled and Visible are both explicitly True are
                        // shown. Default counts as not shown.
                        if(((UICommand)((ArrayList)_sections[sectionIds[i]])[j]).Enabled == Janus.Windows.UI.InheritableBoolean.True && ((UICommand)((ArrayList)_sections[sectionIds[i]])[j]).Visible == Janus.Windows.UI.InheritableBoolean.True) {
                            UICommand uiCommand = (UICommand)((ArrayList)_sections[sectionIds[i]])[j];

                            // A separator goes only before the first shown command of a section
                            // that follows an earlier shown command. Empty or disabled sections
                            // add no separator, and the menu never starts or ends with one. For
                            // example, A(2 shown), B(0 shown), C(1 shown) gives A1, A2, separator,
                            // C1.
                            if(firstInSection && !firstSection) {
                                // A new separator command is created each time, so each one is a
                                // separate entry.
                                uiCommands.Add(new UICommand("separator", "", CommandType.Separator));
                            }

                            uiCommands.Add(uiCommand);
                            firstInSection = false;
                            firstSection = false;
                        }
                    }
                }
            }

            UICommand[] result = new UICommand[uiCommands.Count];
            for (int i = 0; i < uiCommands.Count; i++) {
                result[i] = (UICommand)uiCommands[i];
            }

            return result;
        }
    }
}
