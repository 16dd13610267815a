/*
 * Proposes the first number for a new run of packs: the constructor asks PackDB for the largest
 * stored pack number and sets FromPackNum one higher, so a stored maximum of 41 gives 42.
 */
using VELLABEX.Nabivalka.PU6.DAL.Client;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    public class EnterNumberPackViewModel : ViewModelBase
    {
        private long fromPackNum;
        public long FromPackNum
        {
            get => fromPackNum;
            set
            {
                if (value == FromPackNum) return;
                fromPackNum = value;
                NotifyPropertyChanged("FromPackNum");
            }
        }

        public EnterNumberPackViewModel()
        {
            var pack = new PackDB();
            FromPackNum = pack.GetMaxPackNum() + 1;
        }
    }
}
