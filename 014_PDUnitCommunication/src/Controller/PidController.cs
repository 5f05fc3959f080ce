/*
 * Discrete PID controller: set SetPoint and ProcessVariable, then call ControlVariable with the
 * elapsed time to get an output held within OutputMin..OutputMax.
 */
namespace PDUnit.Communication.Controller;

#region

using System;

#endregion

/// <summary>Контроллер ПИД</summary>
public sealed class PidController {
	public PidController(double GainProportional, double GainIntegral, double GainDerivative, double OutputMax, double OutputMin) {
		this.GainDerivative = GainDerivative;
		this.GainIntegral = GainIntegral;
		this.GainProportional = GainProportional;
		this.OutputMax = OutputMax;
		this.OutputMin = OutputMin;
	}

	public double ControlVariable(TimeSpan timeSinceLastUpdate) {
		var err = SetPoint - ProcessVariable;
		// The integral is clamped to the output range, so it cannot grow past what the output can
		// use.
		IntegralTerm += GainIntegral * err * timeSinceLastUpdate.TotalSeconds;
		IntegralTerm = Clamp(IntegralTerm);

		// The derivative acts on the measurement, the change between the two latest
		// ProcessVariable values, and is subtracted, so a change of SetPoint alone adds no
		// derivative spike.
		var dProcessVariable = processVariable - ProcessVariableLast;
		var derivativeTerm = GainDerivative * (dProcessVariable / timeSinceLastUpdate.TotalSeconds);

		// Example: Kp 2, Ki 1, Kd 0, SetPoint 10, ProcessVariable 7 and 0.5 s from a zero integral
		// give 2*3 + 1.5 = 7.5 before clamping.
		var output = GainProportional * err + IntegralTerm - derivativeTerm;
		output = Clamp(output);

		return output;
	}

	public double GainDerivative { get; set; }

	public double GainIntegral { get; set; }

	public double GainProportional { get; set; }

	public double OutputMax { get; private set; }

	public double OutputMin { get; private set; }

	public double IntegralTerm { get; private set; }

	private double processVariable;

	public double ProcessVariable {
		get => processVariable;

		// Each set moves the old value into ProcessVariableLast, so ProcessVariable should be set
		// once per update.
		set {
			ProcessVariableLast = processVariable;
			processVariable     = value;
		}
	}

	public double ProcessVariableLast { get; private set; }

	public double SetPoint { get; set; }

	private double Clamp(double variableToClamp) {
		if (variableToClamp <= OutputMin) {
			return OutputMin;
		}

		if (variableToClamp >= OutputMax) {
			return OutputMax;
		}

		return variableToClamp;
	}
}
