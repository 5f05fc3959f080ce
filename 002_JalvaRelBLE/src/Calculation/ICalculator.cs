/*
 * Contract for a keyed calculator that turns any number of doubles into one result.
 */
namespace JalvaRel.BLE.Calculation {

    public interface ICalculator {

        string Key { get; }
        double Simple(params double[] input);
    }
}
