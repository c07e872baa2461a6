/*
 * Stores the outcome of a communication attempt as four independent flags, and a generic subclass
 * adds a result value of type T. That subclass can be built from raw flags or by copying the flags
 * of an existing result.
 */
namespace DDTool.Domain.Communication;

public class CommunicationResults
{
	public bool IsSucceeded { get; }
	public bool IsCanceled { get; }
	public bool IsTimeout { get; }
	public bool IsInvalidResponse { get; }

	/// <summary>
	/// Cancellation alone never counts as an error: succeeded and canceled together give false,
	/// while a false IsSucceeded gives true whatever the other flags are.
	/// </summary>
	public bool IsAnyErrorOccured => !IsSucceeded || IsTimeout || IsInvalidResponse;

	public CommunicationResults(bool isSucceeded = false, bool isCanceled = false, bool isTimeout = false, bool isInvalidResponse = false)
	{
		IsSucceeded = isSucceeded;
		IsCanceled = isCanceled;
		IsTimeout = isTimeout;
		IsInvalidResponse = isInvalidResponse;
	}
}

public class CommunicationResults<T> : CommunicationResults
{
	public T Option { get; }

	public CommunicationResults(bool isSucceeded, bool isCanceled, bool isTimeout, bool isInvalidResponse, T option)
		: base(isSucceeded, isCanceled, isTimeout, isInvalidResponse)
	{
		Option = option;
	}

	public CommunicationResults(CommunicationResults results, T option)
		: base(results.IsSucceeded, results.IsCanceled, results.IsTimeout, results.IsInvalidResponse)
	{
		Option = option;
	}

	/// <summary>
	/// The array has one element, so the output is the tuple's own text, for example "(True, False,
	/// False, False, False, 42)". A null Option shows as an empty slot.
	/// </summary>
	public override string ToString()
		=> string.Join(",",
			new object[]
			{
				(IsSucceeded, IsInvalidResponse, IsTimeout, IsCanceled, IsAnyErrorOccured, Option?.ToString()),
			});
}
