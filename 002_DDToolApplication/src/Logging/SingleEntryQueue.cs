/*
 * A FIFO of Guids in which each id appears at most once and only the id at the head may leave. A
 * caller registers with Entry, checks IsHead until its turn comes, then calls Exit to dequeue
 * itself. Remove drops an id from any position. Entry, Exit and Remove run under one lock, while
 * IsHead and HasSubsequent read the concurrent queue without it.
 */
using System.Collections.Concurrent;

namespace DDTool.Application.Logging;
internal class SingleEntryQueue<T> {
    public Guid Id { get; } = Guid.NewGuid();

    public T OptionalId { get; }

    private readonly ConcurrentQueue<Guid> queue = new ConcurrentQueue<Guid>();

    private readonly object syncRoot = new object();

    /// <summary>
    /// インスタンスを初期化
    /// </summary>
    /// <param name="optionalId">付加的なID</param>
    public SingleEntryQueue(T optionalId) {
        this.OptionalId = optionalId;
    }

    /// <summary>
    /// キューの末尾に指定Idの処理を追加する
    /// </summary>
    /// <param name="yourId">処理ごとのID</param>
    /// <returns>実行成功したか</returns>
    public bool Entry(Guid yourId) {
        try {
            lock(this.syncRoot) {
                // Contains scans the whole queue. Holding the lock makes the check and the enqueue
                // one atomic step, so two threads cannot both add the same id. For example,
                // Entry(a) returns true and a second Entry(a) returns false.
                if(this.queue.Contains(yourId)) {
                    // 既にキュー内に存在しているとき
                    return false;
                }
                this.queue.Enqueue(yourId); // 末尾にエントリー

                return true;
            }
        }
        catch(Exception) {
            return false;
        }
    }

    /// <summary>
    /// キューの先頭と指定IDが一致しているかどうか
    /// </summary>
    /// <param name="yourId">処理ごとのID</param>
    /// <returns>先頭と一致しているか</returns>
    public bool IsHead(Guid yourId) {
        try {
            return this.queue.TryPeek(out var id) && id.Equals(yourId);
        }
        catch(Exception) {
            return false;
        }
    }

    /// <summary>
    /// キューの先頭から処理を削除する
    /// </summary>
    /// <param name="yourId">処理ごとのID</param>
    /// <returns>実行成功したか</returns>
    public bool Exit(Guid yourId) {
        try {
            lock(this.syncRoot) {
                // Checking the head under the lock ensures no locked Remove or Exit changes the
                // head before TryDequeue runs. With the queue [a, b], Exit(b) returns false, and
                // Exit(a) returns true and leaves [b].
                if(this.IsHead(yourId)) {
                    return this.queue.TryDequeue(out _); // ここでキューから除去
                }
                return false;
            }
        }
        catch(Exception) {
            return false;
        }
    }

    /// <summary>
    /// 後続があるかどうか
    /// </summary>
    /// <param name="yourId">処理ごとのID</param>
    /// <returns>後続があるか</returns>
    public bool HasSubsequent(Guid yourId) {
        // True only for the head when at least one other id is waiting. With [a], HasSubsequent(a)
        // is false; with [a, b], it is true for a and false for b.
        return this.IsHead(yourId) && this.queue.Count >= 2;
    }

    /// <summary>
    /// キューから指定Idのものを除去する
    /// </summary>
    /// <param name="yourId">処理ごとのID</param>
    public void Remove(Guid yourId) {
        lock(this.syncRoot) {
            // Rebuilds the queue without the id and keeps the order of the rest, so [a, b, c]
            // becomes [a, c]. An id that is not present leaves the contents unchanged. An unlocked
            // IsHead call made during the rebuild can briefly see an empty queue and return false.
            var remaining = this.queue.Where(x => !x.Equals(yourId)).ToList();
            this.queue.Clear();
            foreach(var id in remaining) {
                this.queue.Enqueue(id);
            }
        }
    }
}
