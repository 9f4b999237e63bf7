/*
 * Serializable essence record. Clone copies all four fields. MementoMori and Reset both restore
 * amount to initialAmount, and Reset also clears synchronized.
 */
using System;

[Serializable]
public class EsenciaEstado
{
    public string essence;
    public int amount;
    public int initialAmount;
    public bool synchronized;

    public EsenciaEstado Clone()
    {
        return new EsenciaEstado
        {
            essence = essence,
            amount = amount,
            initialAmount = initialAmount,
            synchronized = synchronized
        };
    }

    public void MementoMori()
    {
        amount = initialAmount;
    }

    public void Reset()
    {
        amount = initialAmount;
        synchronized = false;
    }
}
