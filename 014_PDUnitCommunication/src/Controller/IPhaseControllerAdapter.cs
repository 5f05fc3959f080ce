
/*
 * A generic sink for data items with a two-dimensional float array and a frequency, plus MP, MC
 * and bipolar settings.
 */
namespace PDUnit.Communication.Controller
{
    public interface IPhaseControllerAdapter<T>
    {
        void Append(T data, float[,] localData, float freq);
        int MP { get; set; }
        int MC { get; set; }
        bool IsBipolar { get; set; }
    }
}
