// Stand-in for the program's database entities (outside code, not in this repository): plain objects holding the
// columns and relations the budget module reads, plus the figures the budget overview shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rendazo.MeinGeld.Services.Base.Classes;
using Rendazo.MeinGeld.Services.Base.Enums;

namespace Rendazo.MeinGeld.Services.Base.Classes
{
    /// <summary>
    /// Base of the entities. The stored state is every property with a public setter plus the contents of every
    /// collection property; figures computed by the services have no public setter and are not stored.
    /// </summary>
    public abstract class EntityBase
    {
        internal Dictionary<PropertyInfo, object> TakeSnapshot()
        {
            var snapshot = new Dictionary<PropertyInfo, object>();
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var value = property.GetValue(this);
                if (property.GetSetMethod() != null)
                    snapshot[property] = value;
                else if (value is IList list)
                    snapshot[property] = list.Cast<object>().ToList();
            }

            return snapshot;
        }

        internal bool Differs(Dictionary<PropertyInfo, object> snapshot)
        {
            return snapshot.Any(s => s.Value is List<object> items
                ? !items.SequenceEqual(((IList)s.Key.GetValue(this)).Cast<object>())
                : !Equals(s.Value, s.Key.GetValue(this)));
        }

        internal void Restore(Dictionary<PropertyInfo, object> snapshot)
        {
            foreach (var s in snapshot)
            {
                if (s.Value is List<object> items)
                {
                    var list = (IList)s.Key.GetValue(this);
                    list.Clear();
                    items.ForEach(i => list.Add(i));
                }
                else
                {
                    s.Key.SetValue(this, s.Value);
                }
            }
        }
    }
}

namespace Rendazo.MeinGeld.Services.PocoEntities
{
    public class Budget : EntityBase
    {
        public int BudgetID { get; set; }
        public string Bezeichnung { get; set; }
        public string Beschreibung { get; set; }
        public BudgetIntervall IntervallEnum { get; set; }
        public BudgetTyp TypEnum { get; set; }
        public bool? EinAusVerrechnen { get; set; }
        public bool? PrognoseBeruecksichtigen { get; set; }
        public bool? UeberschreitenIsGruen { get; set; }
        public ICollection<BudgetDetail> BudgetDetailSet { get; } = new List<BudgetDetail>();
        public ICollection<BudgetZuordnung> BudgetZuordnungSet { get; } = new List<BudgetZuordnung>();

        // The figures of the chosen period, set by BudgetModel.GetCalculatedCollection.
        public decimal BudgetiertIntervall { get; internal set; }
        public decimal Budgetiert { get; internal set; }
        public decimal Gebucht { get; internal set; }
        public decimal Differenz { get; internal set; }
        public bool MitUnterkategorien { get; internal set; }

        public decimal GetDifferenz(decimal ist, decimal soll)
        {
            return ist - soll;
        }
    }

    public class BudgetDetail : EntityBase
    {
        public DateTime? StartDatum { get; set; }
        public int? Typ { get; set; }
        public decimal? Betrag { get; set; }
    }

    public class BudgetZuordnung : EntityBase
    {
        private Kategorie _kategorie;

        public Budget Budget { get; set; }

        /// <summary>Setting a category also sets KategorieID.</summary>
        public Kategorie Kategorie
        {
            get => _kategorie;
            set
            {
                _kategorie = value;
                if (value != null)
                    KategorieID = value.KategorieID;
            }
        }

        public int? KategorieID { get; set; }
        public bool? MitUnterkategorien { get; set; }
    }

    public class Kategorie : EntityBase
    {
        public int KategorieID { get; set; }
        public string Kategoriename { get; set; }
        public bool Aktiv { get; set; } = true;
        public int? ParentKategorieID { get; set; }

        /// <summary>The direct subcategories; the database fills it from ParentKategorieID on Save.</summary>
        public ICollection<Kategorie> ChildKategorieSet { get; } = new List<Kategorie>();
    }

    public class Buchung : EntityBase
    {
        public int BuchungID { get; set; }
        public int Buchungstyp { get; set; }
        public DateTime Buchungsdatum { get; set; }
        public decimal Betrag { get; set; }
        public string Textzeile { get; set; }
        public int? KategorieID { get; set; }
        public bool Einmalig { get; set; }
    }

    public class Ausgangskorb : EntityBase
    {
        public int BuchungID { get; set; }
    }

    public class Waehrung : EntityBase
    {
        public string Kuerzel { get; set; }
    }

    public class Zeitraum : EntityBase
    {
        public int ZeitraumID { get; set; }
        public string Bezeichnung { get; set; }
        public bool? IstBericht { get; set; }
        public DateTime? CalcVon { get; set; }
        public DateTime? CalcBis { get; set; }
    }
}
