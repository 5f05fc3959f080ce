/*
 * Contract for anything that reports file-transfer progress through an event.
 */
using PDUnit.Communication;
using System;

namespace JalvaRel.BLE.Standard {

    public interface IProgress {

        event FileTransferProgressEventHandler OperationProgress;
    }
}
